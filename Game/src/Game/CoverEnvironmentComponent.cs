/*
 * Bakes, stores and queries cover spots: places where a character can stand against a wall, each
 * with a look-at point and flags for low or high, side or not, and left or right. Bake reads wall
 * contours and jump-over links from a ParkourBakerComponent and finds right-angle corners. It
 * raycasts beside each corner to create side covers, adds low covers from the links, filters them
 * all by spacing and ground height, then indexes them in a grid dictionary keyed by DicoKey and
 * writes both to BakedData. OnStart loads the spots back and rebuilds the dictionary; after that,
 * NearestCover, AllNearCovers, the preference scoring and ValidateCover answer runtime queries,
 * searching DynamicCovers before the static grid. The IFastAccess members read and write the
 * component's fields and properties by integer token.
 */
using Ixtarex.Engine;
using System.Collections.Generic;
using Ixtarex.Templates;
using Ixtarex.Util;
using System.IO;
using static Game.BT_Debug;
using System.Linq;
using System.Diagnostics;

namespace Game 
{
    [Component("Game Specific/Environment/Cover Environment", false)]
    public class CoverEnvironmentComponent : Component, IBakeable, Ixtarex.Aspects.IFastAccess
    {
        //------------------------------------------
        // PUBLIC MEMBERS
        //------------------------------------------
#region Public members

    // Hide and Seek
    [TemplateIgnore(true)] 
    public bool UseStaticCovers { get; set; } = false;
    [TemplateIgnore(true)] 
    public bool UseDynamicCovers { get; set; } = false;
    [TemplateIgnore(true)] 
    public float ShieldCover_Distance { get; set; } = 1.3f;
    /// <summary>
    /// Half-width in degrees of the horizontal cone in front of a CoverBehindShield inside which an
    /// enemy cannot see the chest; read by CoverBehindShield.ChestVisibleFrom.
    /// </summary>
    [TemplateIgnore(true)] 
    public float ShieldCover_SemiAngleOfCover { get; set; } = 15;

    // Debug Draw
    [TemplateIgnore(true)] public bool ShowSideCovers { get; set;}
    [TemplateIgnore(true)] public bool ShowHighCovers { get; set;}
    [TemplateIgnore(true)] public bool ShowLowCovers { get; set;}
    [TemplateIgnore(true)] public bool ShowOutHead { get; set;}
    [TemplateIgnore(true)] public bool ShowLookAt { get; set;}
    [TemplateIgnore(true)] public bool ShowIntersections { get; set;}
    [TemplateIgnore(true)] public bool ShowDebugVectors { get; set;}


    // Cover positions param
    [TemplateIgnore(true)] public float BackDistFromWall_Low { get; set;} = 0.5f;
    [TemplateIgnore(true)] public float BackDistFromWall_High { get; set;} = 0.5f;
    [TemplateIgnore(true)] public float FrontDistFromWall_High { get; set;} = 0.3f;
    [TemplateIgnore(true)] public float FrontDistFromWall_Low { get; set;} = 0.3f;
    [TemplateIgnore(true)] public float FrontSlide_High { get; set;} = 0.1f;
    [TemplateIgnore(true)] public float FrontSlide_Low { get; set;} = 0.1f;
    [TemplateIgnore(true)] public float BackSlide_High { get; set;} = 0.1f;
    [TemplateIgnore(true)] public float BackSlide_Low { get; set;} = 0.1f;
    [TemplateIgnore(true)] public float AdjustmentSpeed { get; set;} = 0.1f;
    // In COVER mode
    [Radius]
    [TemplateIgnore(true)] public float RadiusTouchCoverSpot { get; set;} = 0.6f;
    [Radius]
    [TemplateIgnore(true)] public float RadiusSlowDownToCoverSpot { get; set;} = 2;


    // Baking param
    [TemplateIgnore(true)] public float MinDistanceBetweenCorners { get; set;} = 0.2f;
    /// <summary>
    /// Tolerance in degrees used by rightAngle: with 10, an angle measured between 80 and 100
    /// counts as a corner.
    /// </summary>
    [TemplateIgnore(true)] public float AngleThreshold { get; set;} = 10;
    /// <summary>
    /// Distance from a corner along each wall at which side covers are placed; it also scales both
    /// corner-distance filters in Bake.
    /// </summary>
    [TemplateIgnore(true)] public float MarginFromIntersection { get; set;} = 0.9f;
    /// <summary>
    /// Height above Location of the out-head point for non-side covers.
    /// </summary>
    [TemplateIgnore(true)] public float OutHeadPositionHeight { get; set;} = 1.4f;
    /// <summary>
    /// Sideways offset of the out-head point for side covers, taken along the cross product of the
    /// facing direction and up.
    /// </summary>
    [TemplateIgnore(true)] public float OutHeadPositionMargin { get; set;} = 1.2f;
    /// <summary>
    /// Multiplied by MarginFromIntersection to give the radius around corners inside which side
    /// covers are removed: 0.9 × 0.99 = 0.891.
    /// </summary>
    [TemplateIgnore(true)] public float FilterMinDistanceRatio_SideCovers { get; set;} = 0.99f;
    /// <summary>
    /// Same role for non-side covers: 0.9 × 1.5 = 1.35, so a jump-link cover within 1.35 of any
    /// corner is dropped.
    /// </summary>
    [TemplateIgnore(true)] public float FilterMinDistanceRatio_LowCovers { get; set;} = 1.5f;
    /// <summary>
    /// Minimum spacing between two non-side covers; of a closer pair, the one earlier in the list
    /// is removed.
    /// </summary>
    [TemplateIgnore(true)] public float FilterMinDistance_Between2LowCovers { get; set;} = 0.2f;
    /// <summary>
    /// Length of the wall probe ray in hlp_OneSideCover, and of the horizontal step from a cover to
    /// its look-at point for side covers and jump-link covers alike.
    /// </summary>
    [TemplateIgnore(true)] public float RayCastLength { get; set;} = 1;
    /// <summary>
    /// ValidateCover accepts a target whose horizontal angle from the facing direction is below
    /// this value; between the Small and Large values it also asks the character to stick to the
    /// wall.
    /// </summary>
    [TemplateIgnore(true)] public float AngleValidCoverToTarget_Large { get; set;} = 40;
    [TemplateIgnore(true)] public float AngleValidCoverToTarget_Small { get; set;} = 25;

    /// <summary>
    /// Signed offset along the through-wall direction applied to side cover positions. A negative
    /// value moves the spot away from the wall, and the probe ray then starts from that moved spot.
    /// </summary>
    [TemplateIgnore(true)] public float CoverBackFromWall_Side { get; set;} = -0.5f;
    /// <summary>
    /// Signed offset along a jump link's landing direction for link covers; -0.5 puts the cover
    /// half a unit before the link start.
    /// </summary>
    [TemplateIgnore(true)] public float CoverBackFromWall_Low { get; set;} = -0.5f;
    /// <summary>
    /// Height of the probe ray for low side covers; MiddleUpHeight is the probe height for high
    /// side covers.
    /// </summary>
    [TemplateIgnore(true)] public float LittleUpHeight { get; set;} = 0.5f;
    [TemplateIgnore(true)] public float MiddleUpHeight { get; set;} = 1.3f;
    /// <summary>
    /// Height of the look-at point for low side covers; LookAtHeight_High serves high side covers
    /// and jump-link covers.
    /// </summary>
    [TemplateIgnore(true)] public float LookAtHeight_Low { get; set;} = 1;
    [TemplateIgnore(true)] public float LookAtHeight_High { get; set;} = 1.6f;

    // Debug
    public static readonly Color ColorIntersection = Color.Magenta;
    public static readonly Color ColorLowCover = Color.Yellow;
    public static readonly Color ColorHighCover = Color.Cyan;
    public static readonly Color ColorSideCover = Color.Green;

    // parameters for redundancies
    bool cst_leftRightSens = true;
    bool cst_crossSign1 = false;
    bool cst_crossSign2 = true;


    /// <summary>
    /// Colours of the debug lines recorded during baking: probe hit or miss, the two wall
    /// directions at a corner, and the two rays drawn when the through-wall direction points away
    /// from the other wall.
    /// </summary>
    Color colorColisionOK = Color.Green;
    Color colorColisionKO = Color.Red;
    Color colorAlongWall1 = Color.Blue;
    Color colorAlongWall2 = Color.Cyan;
    Color colorSameSign1 = Color.Olive;
    Color colorSameSign2 = Color.Navy;


    /// <summary>
    /// Covers added at runtime. NearestCover scans them linearly before the static grid, and
    /// indices it returns for them refer to this list.
    /// </summary>
    public  List<Cover> DynamicCovers = new List<Cover>();

    /// <summary>
    /// Grid lookup built from allCoverSpots: each key is a cell from GenerateKey, and its set holds
    /// the allCoverSpots indices of the covers registered for that cell. Indices are ushort, which
    /// limits how many covers can be addressed.
    /// </summary>
    private Dictionary<DicoKey, HashSet<ushort>> allCoversDico = new Dictionary<DicoKey, HashSet<ushort>>();
    /// <summary>
    /// Baked static covers. Their list positions are the indices stored in allCoversDico and in the
    /// saved file, so the dictionary must be built from this exact list order.
    /// </summary>
    public List<Cover> allCoverSpots = new List<Cover>();

    public bool UseBaseFileName {get; set; } = false;
    
    /// <summary>
    /// Writes the member selected by token. A nonzero level hands the call to the base-class member
    /// with the level lowered by one, so each class in the hierarchy handles its own tokens at
    /// level 0. An unknown token throws FastAccessException, and the cast throws if value has the
    /// wrong type.
    /// </summary>
    void Ixtarex.Aspects.IFastAccess.SetFastValue(int token, int level, object value)
    {
        if (level != 0)
            base.__n93c51a8a61f0a7dde6eca4fe(token, level - 1, value);
        else
        switch (token)
        {
            case -1431848842:
                parkourBaker = (ParkourBakerComponent) value; break;
            case 426109959:
                cst_leftRightSens = (bool) value; break;
            case 846953165:
                cst_crossSign1 = (bool) value; break;
            case -1286282456:
                cst_crossSign2 = (bool) value; break;
            case 215898414:
                colorColisionOK = (Color) value; break;
            case -330456829:
                colorColisionKO = (Color) value; break;
            case 1111135928:
                colorAlongWall1 = (Color) value; break;
            case 1630035578:
                colorAlongWall2 = (Color) value; break;
            case -714027489:
                colorSameSign1 = (Color) value; break;
            case -725329572:
                colorSameSign2 = (Color) value; break;
            case 1159782454:
                DynamicCovers = (List<Cover>) value; break;
            case 1732908104:
                debug_listVectors = (List<DebugVector>) value; break;
            case -1962590794:
                debug_listLines = (List<DebugLine>) value; break;
            case 1399258979:
                debug_listCircles = (List<DebugCircle>) value; break;
            case 1093880032:
                period_x = (float) value; break;
            case 2017344770:
                semiperiod_x = (float) value; break;
            case -867511712:
                period_y = (float) value; break;
            case -687008596:
                semiperiod_y = (float) value; break;
            case -1192140201:
                period_z = (float) value; break;
            case 1986930479:
                semiperiod_z = (float) value; break;
            case 2131331862:
                allCoversDico = (Dictionary<DicoKey, HashSet<ushort>>) value; break;
            case 2037858079:
                corners = (List<Vector3>) value; break;
            case 1211494965:
                allCoverSpots = (List<Cover>) value; break;
            case -1872265519:
                bakedData = (BakedData) value; break;
            case 1004789576:
                UseStaticCovers = (bool) value; break;
            case -1555263259:
                UseDynamicCovers = (bool) value; break;
            case 2145477874:
                ShieldCover_Distance = (float) value; break;
            case 651377755:
                ShieldCover_SemiAngleOfCover = (float) value; break;
            case -68663262:
                ShowSideCovers = (bool) value; break;
            case 788128734:
                ShowHighCovers = (bool) value; break;
            case -370181982:
                ShowLowCovers = (bool) value; break;
            case -1833681543:
                ShowOutHead = (bool) value; break;
            case 1800610081:
                ShowLookAt = (bool) value; break;
            case 2056008415:
                ShowIntersections = (bool) value; break;
            case 1174390587:
                ShowDebugVectors = (bool) value; break;
            case 406262718:
                BackDistFromWall_Low = (float) value; break;
            case 100557809:
                BackDistFromWall_High = (float) value; break;
            case 2077813986:
                FrontDistFromWall_High = (float) value; break;
            case 1642836126:
                FrontDistFromWall_Low = (float) value; break;
            case 1239553667:
                FrontSlide_High = (float) value; break;
            case 732344389:
                FrontSlide_Low = (float) value; break;
            case 791828399:
                BackSlide_High = (float) value; break;
            case 1424356877:
                BackSlide_Low = (float) value; break;
            case -1549689380:
                AdjustmentSpeed = (float) value; break;
            case -705335074:
                RadiusTouchCoverSpot = (float) value; break;
            case 1183374014:
                RadiusSlowDownToCoverSpot = (float) value; break;
            case 260110133:
                MinDistanceBetweenCorners = (float) value; break;
            case -934166604:
                AngleThreshold = (float) value; break;
            case 1368503547:
                MarginFromIntersection = (float) value; break;
            case 1639994695:
                OutHeadPositionHeight = (float) value; break;
            case -1947618302:
                OutHeadPositionMargin = (float) value; break;
            case -422732017:
                FilterMinDistanceRatio_SideCovers = (float) value; break;
            case 759312208:
                FilterMinDistanceRatio_LowCovers = (float) value; break;
            case 1635785269:
                FilterMinDistance_Between2LowCovers = (float) value; break;
            case -1896638289:
                RayCastLength = (float) value; break;
            case -1732847845:
                AngleValidCoverToTarget_Large = (float) value; break;
            case 975515188:
                AngleValidCoverToTarget_Small = (float) value; break;
            case 228176511:
                CoverBackFromWall_Side = (float) value; break;
            case -1816555249:
                CoverBackFromWall_Low = (float) value; break;
            case -1760136860:
                LittleUpHeight = (float) value; break;
            case 1956229384:
                MiddleUpHeight = (float) value; break;
            case 749629708:
                LookAtHeight_Low = (float) value; break;
            case 752444978:
                LookAtHeight_High = (float) value; break;
            case 462157066:
                CoverDico_Grid_StepX = (float) value; break;
            case 720602665:
                CoverDico_Grid_StepY = (float) value; break;
            case -790373982:
                CoverDico_Grid_StepZ = (float) value; break;
            // The IsDirty token is accepted and ignored, because IsDirty has only a getter.
            case 432232670:
                break;
            case -1711624625:
                UseBaseFileName = (bool) value; break;
            default:
                throw new Ixtarex.Aspects.FastAccessException(token);
        }
    }
    /// <summary>
    /// Reads the same members as SetFastValue, with the same level handling and the same exception
    /// for unknown tokens; value-type members come back boxed.
    /// </summary>
    object Ixtarex.Aspects.IFastAccess.GetFastValue(int token, int level)
    {
        object obj;
        if (level != 0)
            obj = base.__n7e112281d370f3d69a0cd4d1(token, level - 1);
        else
        switch (token)
        {
            case -1431848842:
                obj = parkourBaker; break;
            case 426109959:
                obj = cst_leftRightSens; break;
            case 846953165:
                obj = cst_crossSign1; break;
            case -1286282456:
                obj = cst_crossSign2; break;
            case 215898414:
                obj = colorColisionOK; break;
            case -330456829:
                obj = colorColisionKO; break;
            case 1111135928:
                obj = colorAlongWall1; break;
            case 1630035578:
                obj = colorAlongWall2; break;
            case -714027489:
                obj = colorSameSign1; break;
            case -725329572:
                obj = colorSameSign2; break;
            case 1159782454:
                obj = DynamicCovers; break;
            case 1732908104:
                obj = debug_listVectors; break;
            case -1962590794:
                obj = debug_listLines; break;
            case 1399258979:
                obj = debug_listCircles; break;
            case 1093880032:
                obj = period_x; break;
            case 2017344770:
                obj = semiperiod_x; break;
            case -867511712:
                obj = period_y; break;
            case -687008596:
                obj = semiperiod_y; break;
            case -1192140201:
                obj = period_z; break;
            case 1986930479:
                obj = semiperiod_z; break;
            case 2131331862:
                obj = allCoversDico; break;
            case 2037858079:
                obj = corners; break;
            case 1211494965:
                obj = allCoverSpots; break;
            case -1872265519:
                obj = bakedData; break;
            case 1004789576:
                obj = UseStaticCovers; break;
            case -1555263259:
                obj = UseDynamicCovers; break;
            case 2145477874:
                obj = ShieldCover_Distance; break;
            case 651377755:
                obj = ShieldCover_SemiAngleOfCover; break;
            case -68663262:
                obj = ShowSideCovers; break;
            case 788128734:
                obj = ShowHighCovers; break;
            case -370181982:
                obj = ShowLowCovers; break;
            case -1833681543:
                obj = ShowOutHead; break;
            case 1800610081:
                obj = ShowLookAt; break;
            case 2056008415:
                obj = ShowIntersections; break;
            case 1174390587:
                obj = ShowDebugVectors; break;
            case 406262718:
                obj = BackDistFromWall_Low; break;
            case 100557809:
                obj = BackDistFromWall_High; break;
            case 2077813986:
                obj = FrontDistFromWall_High; break;
            case 1642836126:
                obj = FrontDistFromWall_Low; break;
            case 1239553667:
                obj = FrontSlide_High; break;
            case 732344389:
                obj = FrontSlide_Low; break;
            case 791828399:
                obj = BackSlide_High; break;
            case 1424356877:
                obj = BackSlide_Low; break;
            case -1549689380:
                obj = AdjustmentSpeed; break;
            case -705335074:
                obj = RadiusTouchCoverSpot; break;
            case 1183374014:
                obj = RadiusSlowDownToCoverSpot; break;
            case 260110133:
                obj = MinDistanceBetweenCorners; break;
            case -934166604:
                obj = AngleThreshold; break;
            case 1368503547:
                obj = MarginFromIntersection; break;
            case 1639994695:
                obj = OutHeadPositionHeight; break;
            case -1947618302:
                obj = OutHeadPositionMargin; break;
            case -422732017:
                obj = FilterMinDistanceRatio_SideCovers; break;
            case 759312208:
                obj = FilterMinDistanceRatio_LowCovers; break;
            case 1635785269:
                obj = FilterMinDistance_Between2LowCovers; break;
            case -1896638289:
                obj = RayCastLength; break;
            case -1732847845:
                obj = AngleValidCoverToTarget_Large; break;
            case 975515188:
                obj = AngleValidCoverToTarget_Small; break;
            case 228176511:
                obj = CoverBackFromWall_Side; break;
            case -1816555249:
                obj = CoverBackFromWall_Low; break;
            case -1760136860:
                obj = LittleUpHeight; break;
            case 1956229384:
                obj = MiddleUpHeight; break;
            case 749629708:
                obj = LookAtHeight_Low; break;
            case 752444978:
                obj = LookAtHeight_High; break;
            case 462157066:
                obj = CoverDico_Grid_StepX; break;
            case 720602665:
                obj = CoverDico_Grid_StepY; break;
            case -790373982:
                obj = CoverDico_Grid_StepZ; break;
            case 432232670:
                // Reading IsDirty calls GetHashCodeForCovers, which switches the resource type and
                // hashes the nav mesh, so this case costs far more than the others.
                obj = IsDirty; break;
            case -1711624625:
                obj = UseBaseFileName; break;
            default:
                throw new Ixtarex.Aspects.FastAccessException(token);
        }
        return obj;
    }

/// <summary>
/// Lazily created map from a (type, member name) key to the token used in the switches above.
/// </summary>
private static Dictionary<Ixtarex.Aspects.FastTokenKey, int> __FastAccessMap;

/// <summary>
/// Resolves a member key to a token. The map is filled on the first call, and Synchronized
/// serialises callers so it is built only once. A key declared here gets the level packed into bits
/// 24 and up; any other key is passed to Component's resolver with the level raised by one.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
protected static int lbr(Ixtarex.Aspects.FastTokenKey fastTokenKey, int level)
{
if (__FastAccessMap == null)
__FastAccessMap = new Dictionary<Ixtarex.Aspects.FastTokenKey, int>(68)
{
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "parkourBaker"), -1431848842},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "cst_leftRightSens"), 426109959},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "cst_crossSign1"), 846953165},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "cst_crossSign2"), -1286282456},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "colorColisionOK"), 215898414},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "colorColisionKO"), -330456829},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "colorAlongWall1"), 1111135928},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "colorAlongWall2"), 1630035578},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "colorSameSign1"), -714027489},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "colorSameSign2"), -725329572},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "DynamicCovers"), 1159782454},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "debug_listVectors"), 1732908104},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "debug_listLines"), -1962590794},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "debug_listCircles"), 1399258979},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "period_x"), 1093880032},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "semiperiod_x"), 2017344770},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "period_y"), -867511712},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "semiperiod_y"), -687008596},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "period_z"), -1192140201},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "semiperiod_z"), 1986930479},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "allCoversDico"), 2131331862},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "corners"), 2037858079},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "allCoverSpots"), 1211494965},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "bakedData"), -1872265519},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "UseStaticCovers"), 1004789576},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "UseDynamicCovers"), -1555263259},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "ShieldCover_Distance"), 2145477874},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "ShieldCover_SemiAngleOfCover"), 651377755},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "ShowSideCovers"), -68663262},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "ShowHighCovers"), 788128734},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "ShowLowCovers"), -370181982},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "ShowOutHead"), -1833681543},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "ShowLookAt"), 1800610081},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "ShowIntersections"), 2056008415},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "ShowDebugVectors"), 1174390587},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "BackDistFromWall_Low"), 406262718},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "BackDistFromWall_High"), 100557809},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "FrontDistFromWall_High"), 2077813986},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "FrontDistFromWall_Low"), 1642836126},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "FrontSlide_High"), 1239553667},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "FrontSlide_Low"), 732344389},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "BackSlide_High"), 791828399},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "BackSlide_Low"), 1424356877},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "AdjustmentSpeed"), -1549689380},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "RadiusTouchCoverSpot"), -705335074},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "RadiusSlowDownToCoverSpot"), 1183374014},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "MinDistanceBetweenCorners"), 260110133},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "AngleThreshold"), -934166604},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "MarginFromIntersection"), 1368503547},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "OutHeadPositionHeight"), 1639994695},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "OutHeadPositionMargin"), -1947618302},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "FilterMinDistanceRatio_SideCovers"), -422732017},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "FilterMinDistanceRatio_LowCovers"), 759312208},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "FilterMinDistance_Between2LowCovers"), 1635785269},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "RayCastLength"), -1896638289},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "AngleValidCoverToTarget_Large"), -1732847845},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "AngleValidCoverToTarget_Small"), 975515188},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "CoverBackFromWall_Side"), 228176511},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "CoverBackFromWall_Low"), -1816555249},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "LittleUpHeight"), -1760136860},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "MiddleUpHeight"), 1956229384},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "LookAtHeight_Low"), 749629708},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "LookAtHeight_High"), 752444978},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "CoverDico_Grid_StepX"), 462157066},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "CoverDico_Grid_StepY"), 720602665},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "CoverDico_Grid_StepZ"), -790373982},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "IsDirty"), 432232670},
{ new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CoverEnvironmentComponent", "UseBaseFileName"), -1711624625}
};
int hash;
if (!__FastAccessMap.TryGetValue(fastTokenKey, out hash))
hash = Component.__ne3d4c169e652bd281002979e(fastTokenKey, level + 1);
else
hash |= level << 24;
return hash;
}

        /// <summary>
        /// A baked or runtime cover spot. Location is where the character stands, LookAt is a point
        /// toward the wall at look height, and the flags say low or high, side or not, and left or
        /// right for side covers.
        /// </summary>
        public class Cover
        {
            // position and orientation where character will be put
            public Vector3 Location;
            public Vector3 LookAt;

            // extra description of the cover
            public bool IsLowCover;
            public bool IsLeftCover;
            public bool IsSideCover;
            

            /// <summary>
            /// Writes a fixed layout: six floats, then three bools, 27 bytes per cover with
            /// BinaryWriter's one-byte bool. The bool order here (low, left, side) differs from the
            /// constructor's parameter order (low, side, left).
            /// </summary>
            public void Write( BinaryWriter bw )
            {
                bw.Write( Location.X );
                bw.Write( Location.Y );
                bw.Write( Location.Z );

                bw.Write( LookAt.X );
                bw.Write( LookAt.Y );
                bw.Write( LookAt.Z );

                bw.Write( IsLowCover );
                bw.Write( IsLeftCover );
                bw.Write( IsSideCover );
            }

            /// <summary>
            /// Mirror of Write. If the two ever disagree, every later cover and the dictionary that
            /// follows in the file are misread.
            /// </summary>
            public void Read( BinaryReader br )
            {
                Location.X = br.ReadSingle();
                Location.Y = br.ReadSingle();
                Location.Z = br.ReadSingle();

                LookAt.X = br.ReadSingle();
                LookAt.Y = br.ReadSingle();
                LookAt.Z = br.ReadSingle();

                IsLowCover = br.ReadBoolean();
                IsLeftCover = br.ReadBoolean();
                IsSideCover = br.ReadBoolean();
            }

            /// <summary>
            /// Used by loadCoverSpots to rebuild each cover straight from the stream.
            /// </summary>
            public Cover( BinaryReader br )
            {
                Read( br );
            }

            /// <summary>
            /// Note the flag parameter order: low, side, left.
            /// </summary>
            public Cover(Vector3 Location, Vector3 LookAt, bool IsLowCover, bool IsSideCover, bool IsLeftCover)
            {
                this.Location = Location;
                this.LookAt = LookAt;

                this.IsLowCover = IsLowCover;
                this.IsLeftCover = IsLeftCover;
                this.IsSideCover = IsSideCover;
            }

            /// <summary>
            /// Shortcut for a non-side low cover; Bake uses it for jump-link covers.
            /// </summary>
            public Cover(Vector3 Location, Vector3 LookAt)
            {
                this.Location = Location;
                this.LookAt = LookAt;

                IsLowCover = true;
                IsSideCover = false;
                IsLeftCover = false;
            }

            // type low (normal) cover : position of out head
            public Vector3 OutHeadPosition(CoverEnvironmentComponent coverEnvComp)
            {
                // Non-side covers put the out-head point straight up from Location by
                // OutHeadPositionHeight (1.4 by default). Side covers compute a sideways point
                // instead.
                if (!IsSideCover)
                    return Location + Vector3.Up * coverEnvComp.OutHeadPositionHeight;
                else if (coverEnvComp == null)
                    return Vector3.Zero;
                else
                {
                    // Horizontal unit vector from Location toward LookAt, i.e. the direction the
                    // cover faces.
                    var perpVect = LookAt - Location;
                    perpVect.Y = 0.0f;
                    perpVect.Normalize();

                    // Location lifted to LookAt's height, so the side out-head point sits at look
                    // height rather than at floor level.
                    var LookAtProjOnHeightOfCoverPos = Location.WithY( LookAt.Y );

                    // Crossing the facing direction with up gives a horizontal vector along the
                    // wall. Left covers step one way along it and right covers the other, by
                    // OutHeadPositionMargin.
                    var desiredOutHeadPosition = perpVect.Cross( Vector3.Up );


                    Vector3 p;
                    if (IsLeftCover)
                        p = LookAtProjOnHeightOfCoverPos - desiredOutHeadPosition * coverEnvComp.OutHeadPositionMargin;
                    else
                        p = LookAtProjOnHeightOfCoverPos + desiredOutHeadPosition * coverEnvComp.OutHeadPositionMargin;
                    return p;
                }
            }

            /// <summary>
            /// The chest counts as visible when a line from enemyHeadPos to the chest point hits no
            /// Staff collision in the component's world. The method is virtual so shield covers can
            /// add their own cone test first.
            /// </summary>
            public virtual bool ChestVisibleFrom(Vector3 enemyHeadPos, CoverEnvironmentComponent coverEnvComp)
            {
                var chestPos = getChestPosition();
                return canSeeStatic( enemyHeadPos, chestPos, coverEnvComp.World);
            }

            private Vector3 getChestPosition()
            {
                // Low covers use a point one unit above Location; high covers use
                // CharacterComponent.HeadPosition of Location.
                var rtn = IsLowCover ? Location + Vector3.Up : CharacterComponent.HeadPosition(Location);
                return rtn;
            }

            private bool canSeeStatic( Vector3 from, Vector3 to, World world )
            {
                var testLine = new Line3( from, to );
                return !world.CollideAnyWithLine( testLine, CollisionMask.Staff );
            }
        }

        /// <summary>
        /// A cover tied to a GameObject owner. Its chest is hidden from any enemy inside a
        /// horizontal cone around the facing direction, whatever the world geometry.
        /// </summary>
        public class CoverBehindShield : Cover
        {
            private GameObject owner = null;
            public GameObject Owner { get { return owner; } }

            public CoverBehindShield(Vector3 Location, Vector3 LookAt, bool IsLowCover, bool IsSideCover, bool IsLeftCover, 
                                     CoverEnvironmentComponent coverEnvComp, GameObject owner)
                                     : base(Location, LookAt, IsLowCover, IsSideCover, IsLeftCover)
            {
                this.owner = owner;
            }

            /// <summary>
            /// This constructor ignores coverEnvComp and leaves Owner null, giving a non-side low
            /// cover.
            /// </summary>
            public CoverBehindShield(Vector3 Location, Vector3 LookAt, CoverEnvironmentComponent coverEnvComp) 
            : base(Location, LookAt) { }

            public override bool ChestVisibleFrom(Vector3 enemyHeadPos, CoverEnvironmentComponent coverEnvComp)
            {
                var coverDir = LookAt - Location;
                var enemyDir = enemyHeadPos - Location;

                // Example with the default semi-angle of 15: an enemy 10 degrees off the facing
                // direction is hidden, while one at 20 degrees falls back to the line-of-sight
                // test.
                if (GameMath.Abs(Vector3.AngleAroundAxis(coverDir, enemyDir, Vector3.Up).Degrees) < coverEnvComp.ShieldCover_SemiAngleOfCover)
                    return false;
                else
                    return base.ChestVisibleFrom(enemyHeadPos, coverEnvComp);
            }
        }

        /// <summary>
        /// Integer grid cell used as a dictionary key, with value equality over x, y and z through
        /// IEquatable and GetHashCode; the default dictionary comparer uses both.
        /// </summary>
        public class DicoKey : System.IEquatable<DicoKey>
        {
            public int x, y, z;

            /// <summary>
            /// Reads three Int32 values in the order Write produces them.
            /// </summary>
            public DicoKey( BinaryReader br )
            {
                x = br.ReadInt32();
                y = br.ReadInt32();
                z = br.ReadInt32();
            }

            public DicoKey( int x, int y, int z )
            {
                this.x = x;
                this.y = y;
                this.z = z;
            }

            public bool Equals(DicoKey other)
            {
                return (x==other.x) &&
                    (y == other.y) &&
                    (z == other.z);
            }

            /// <summary>
            /// Example: (1, 2, 3) gives ((17·23 + 1)·23 + 2)·23 + 3 = 207417.
            /// </summary>
            public override int GetHashCode()
            {
                // overflow is fine, just wrap
                unchecked 
                {
                    int hash = 17;
                    hash = hash * 23 + x.GetHashCode();
                    hash = hash * 23 + y.GetHashCode();
                    hash = hash * 23 + z.GetHashCode();
                    return hash;
                }
            }

            public void Write( BinaryWriter bw )
            {
                bw.Write(x);
                bw.Write(y);
                bw.Write(z);
            }

        }
#endregion
        /// <summary>
        /// Set in OnCreate. Bake reads its Contours and JumpOverLinks and calls its Bake when no
        /// contours exist, so it must be non-null before baking.
        /// </summary>
        private ParkourBakerComponent parkourBaker;

        /// <summary>
        /// Debug shapes recorded while baking. Bake creates them lazily and clears them;
        /// OnEditorUpdate draws the lines and vectors when ShowDebugVectors is set.
        /// </summary>
        private List<DebugVector> debug_listVectors;
        private List<DebugLine> debug_listLines;
        private List<DebugCircle> debug_listCircles;

        /// <summary>
        /// Corner points found by the last Bake, used for deduplication, for the distance filters
        /// and for editor drawing.
        /// </summary>
        private List<Vector3> corners;

        /// <summary>
        /// Grid cell steps. Setting a step also sets its semiperiod to half the step, and
        /// GenerateKey divides by the semiperiod, so keys change every half step.
        /// </summary>
        public float CoverDico_Grid_StepX
        {
            get {return period_x;}
            set {period_x = value; semiperiod_x = value / 2; }
        }

        public float CoverDico_Grid_StepY
        {
            get {return period_y;}
            set {period_y = value; semiperiod_y = value / 2; }
        }

        public float CoverDico_Grid_StepZ
        {
            get {return period_z;}
            set {period_z = value; semiperiod_z = value / 2; }
        }

        /// <summary>
        /// Written through the CoverDico_Grid_Step properties, or individually through fast access;
        /// setting period_x alone leaves semiperiod_x as it was.
        /// </summary>
        float period_x, semiperiod_x;
        float period_y, semiperiod_y;
        float period_z, semiperiod_z;

        /// <summary>
        /// Each coordinate is divided by the semiperiod, offset by 0.5 and cast to int, which
        /// truncates toward zero. With the default semiperiod of 2: x = 3 gives 1.5 + 0.5 = 2, so
        /// key 2; x = 0.9 gives 0.95, so key 0; x = -3 gives -1.0, so key -1. Because of the
        /// truncation, key 0 spans x from -3 to 1, twice as wide as the other cells.
        /// </summary>
        public void GenerateKey( Vector3 pos, out int x, out int y, out int z)
        {
            x = (int)(pos.X / semiperiod_x + 0.5f);
            y = (int)(pos.Y / semiperiod_y + 0.5f);
            z = (int)(pos.Z / semiperiod_z + 0.5f);
        }

        public DicoKey GenerateKey( Vector3 pos )
        {
            int x, y, z;
            GenerateKey( pos, out x, out y, out z);
            var rtn = new DicoKey( x, y, z);
            return rtn;
        }

        /// <summary>
        /// Each cover is registered under the keys of its location shifted by every combination of
        /// -semiperiod, 0 and +semiperiod on the three axes. With the default step of 4 that is
        /// offsets -2, 0 and 2, 27 shifts in all. A query at one point then needs a single key and
        /// still finds covers in the neighbouring cells.
        /// </summary>
        private void buildCoverDictionaries()
        {

            var offsets = new List<Vector3>();
            for (float xoffset = -semiperiod_x; xoffset <= semiperiod_x; xoffset += semiperiod_x)
                for (float yoffset = -semiperiod_y; yoffset <= semiperiod_y; yoffset += semiperiod_y)
                    for (float zoffset = -semiperiod_z; zoffset <= semiperiod_z; zoffset += semiperiod_z)
                        offsets.Add( new Vector3( xoffset, yoffset, zoffset ) );

            buildCoverDicoFromCoverSpots( allCoversDico, offsets, allCoverSpots );
        }

        /// <summary>
        /// Rebuilds the dictionary so that keys whose sets share a GetHashCode value share one set
        /// instance. The first pass records each key's set hash and keeps the last set seen for
        /// each hash; the second pass maps every key to that set.
        /// </summary>
        private void removeRedundancies( ref Dictionary<DicoKey, HashSet<ushort>> coversDico )
        {
            var keyToHash = new Dictionary<DicoKey, int>();
            var hashToSet = new Dictionary<int, HashSet<ushort>>();

            foreach (var kp in coversDico)
            {
                var key = kp.Key;
                var val = kp.Value;
                var valHash = val.GetHashCode();

                keyToHash[key] = valHash;
                hashToSet[valHash] = val;
            }


            coversDico = new Dictionary<DicoKey, HashSet<ushort>>();

            foreach (var kp in keyToHash)
            {
                var key = kp.Key;
                var valHash = kp.Value;

                var val = hashToSet[valHash];
                coversDico[key] = val;
            }
        }

        /// <summary>
        /// Clears the dictionary first, so a rebuild never keeps entries from an earlier cover
        /// list; a null list leaves it empty. iCover is a ushort, so the list must hold at most
        /// 65535 covers for the loop to end.
        /// </summary>
        private void buildCoverDicoFromCoverSpots( Dictionary<DicoKey, HashSet<ushort>> coversDico,
                                                   List<Vector3> offsets,
                                                   List<Cover> coverSpots)
        {
            coversDico.Clear();

            if (coverSpots != null)
            {
                for (ushort iCover = 0; iCover < coverSpots.Count; ++iCover)
                {
                    var place = coverSpots[iCover].Location;

                    
                    foreach (var offset in offsets)
                    {
                        // Shifting before keying assigns the cover to every cell within half a
                        // step of it on each axis. Several shifts can land in the same cell, and
                        // the HashSet ignores the repeats.
                        var shiftedPos = place + offset;
                        var key = GenerateKey( shiftedPos );

                        HashSet<ushort> listOfCoverIndices;
                        if (!coversDico.TryGetValue(key, out listOfCoverIndices))
                        {
                            listOfCoverIndices = new HashSet<ushort>();
                            coversDico[key] = listOfCoverIndices;
                        }

                        listOfCoverIndices.Add( iCover );
                    }             
                }

                removeRedundancies( ref coversDico );
            }
        }

        //------------------------------------------
        // BAKING
        //------------------------------------------
        #region COVER SPOTS GENERATION

        public void GetUpDownLeftRightCoverPreferenceFromTarget(Vector3 coverPos, Vector3 coverLookAt, Vector3 targetPos, 
                                                                out UpDownPreference_t upDownPreference, out LeftRightPreference_t leftRightPreference)
        {
            // upDownPreference is always Up here. Left or right comes from the signed horizontal
            // angle, measured around -Up, from the cover's facing direction (held in targetDir) to
            // the direction of the target (held in coverDir). Below -15 degrees gives Left, above
            // 15 gives Right, and anything between gives Center.
            upDownPreference = UpDownPreference_t.Up;

            var targetDir = (coverLookAt - coverPos).WithUp(0);
            var coverDir  = (targetPos - coverPos).WithUp(0);

            var aroundUp = Vector3.AngleAroundAxis( targetDir, coverDir, -Vector3.Up );
            var aroundUpDegrees = aroundUp.Degrees;

            if (aroundUpDegrees < -15.0f)
                leftRightPreference = LeftRightPreference_t.Left;
            else if (aroundUpDegrees > 15.0f)
                leftRightPreference = LeftRightPreference_t.Right;
            else
                leftRightPreference = LeftRightPreference_t.Center;
        }

        /// <summary>
        /// NoMatter makes getPreferenceScore skip that half of the score.
        /// </summary>
        public enum UpDownPreference_t
        {
            NoMatter,
            Up,
            Down
        }

        public enum LeftRightPreference_t
        {
            NoMatter,
            Center,
            Left,
            Right
        }

        /// <summary>
        /// Finds the covers nearest to inputPos, strictly within radius. Dynamic covers are
        /// searched first; if any is in range, only they are returned and coverList is
        /// DynamicCovers. Otherwise the static covers registered for inputPos's cell are searched
        /// and coverList is allCoverSpots. coverIndices index into coverList; on false they are
        /// null, and coverList may still point at DynamicCovers.
        /// </summary>
        public bool NearestCover(Vector3 inputPos, float radius, out List<Cover> coverList, out List<int> coverIndices)
        {
            coverIndices = null;
            coverList = null;

            var radius2 = radius*radius;

            // 0.1 is the tolerance on squared distance within which covers tie for nearest.
            if (hlp_dynamicCovers( inputPos, 0.1f, radius2, ref coverList, ref coverIndices))
            {
                return true;
            }
            else
            {
                var key = GenerateKey(inputPos);

                HashSet<ushort> dicoVal;
                if (!allCoversDico.TryGetValue(key, out dicoVal))
                    return false;


                return hlp_staticCovers( dicoVal, inputPos, 0.1f, radius2, ref coverList, ref coverIndices );
            }
        }

        /// <summary>
        /// Linear scan of DynamicCovers; the ushort loop needs fewer than 65536 entries to end.
        /// </summary>
        private bool hlp_dynamicCovers( Vector3 inputPos, float epsilon, float radius2, ref List<Cover> coverList, ref List<int> coverIndices )
        {
            coverList = DynamicCovers;

            float distMin2 = float.MaxValue;
            for (ushort iCover = 0; iCover < DynamicCovers.Count; ++iCover)
                hlpFillCoverIndices( coverList, iCover, inputPos, epsilon, radius2, ref distMin2, ref coverIndices );

            return coverIndices != null && coverIndices.Count > 0;
        }

        /// <summary>
        /// Only covers indexed under the query cell are checked, so a cover outside the
        /// neighbourhood spread by buildCoverDictionaries' offsets is never returned, however large
        /// the radius.
        /// </summary>
        private bool hlp_staticCovers( HashSet<ushort> dicoVal, Vector3 inputPos, float epsilon, float radius2, ref List<Cover> coverList, ref List<int> coverIndices )
        {
            coverList = allCoverSpots;

            float distMin2 = float.MaxValue;
            foreach (var iCover in dicoVal)
                hlpFillCoverIndices( coverList, iCover, inputPos, epsilon, radius2, ref distMin2, ref coverIndices );

            return coverIndices != null && coverIndices.Count > 0;
        }


        /// <summary>
        /// Keeps in coverIndices the covers whose squared distance ties the best so far within
        /// epsilon. The first cover in range starts a new list because distMin2 starts at
        /// float.MaxValue. Example, radius 2 (radius2 4), epsilon 0.1, squared distances 1.0, 1.05,
        /// 0.5 in that order: the list becomes [a], then [a, b] since |1.05 - 1.0| &lt; 0.1, then a
        /// new [c] with distMin2 0.5. A tie does not update distMin2.
        /// </summary>
        private void hlpFillCoverIndices( List<Cover> coverList, ushort iCover, Vector3 inputPos, float epsilon, float radius2, ref float distMin2, ref List<int> coverIndices )
        {
            var p = coverList[(int)iCover].Location;
            var dist2 = inputPos.DistanceSq(p);

            if (dist2 < radius2)
            {
                if (GameMath.Abs(dist2 - distMin2) < epsilon)
                {
                    coverIndices.Add((int)iCover);
                }
                else if (dist2 < distMin2)
                {
                    coverIndices = new List<int>(1);
                    coverIndices.Add((int)iCover);
                    distMin2 = dist2;
                }
            }
        }

        /// <summary>
        /// Runs the same search but returns the Cover objects themselves in a new list, in index
        /// order; on false, coverList stays null.
        /// </summary>
        public bool NearestCover(Vector3 inputPos, float radius, out List<Cover> coverList)
        {
            coverList = null;

            List<int> dynamicCoverIndices;
            List<Cover> coverArray;
            var covered = NearestCover(inputPos, radius, out coverArray, out dynamicCoverIndices);

            if (covered)
            {
                coverList = new List<Cover>();
                foreach (var iCover in dynamicCoverIndices)
                {
                    var cover = coverArray[iCover];
                    coverList.Add(cover);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Scores one point for a left/right match (side covers by their IsLeftCover flag, non-side
        /// covers only for Center) and one for an up/down match (low covers for Down, high covers
        /// for Up), so 0 to 2. Example: a low left side cover with Left and Up scores 1.
        /// </summary>
        private int getPreferenceScore(Cover cover, UpDownPreference_t upDownPreference, LeftRightPreference_t leftRightPreference)
        {
            // score = max 2 unity
            int score = 0;
            if (leftRightPreference != LeftRightPreference_t.NoMatter)
            {
                if (cover.IsSideCover)
                {
                    if (cover.IsLeftCover)
                    {
                        if (leftRightPreference == LeftRightPreference_t.Left)
                            score += 1;
                    }
                    else
                    {
                        if (leftRightPreference == LeftRightPreference_t.Right)
                            score += 1;
                    }
                }
                else
                {
                    if (leftRightPreference == LeftRightPreference_t.Center)
                        score += 1;
                }
            }


            if (upDownPreference != UpDownPreference_t.NoMatter)
            {
                if (cover.IsLowCover)
                {
                    if (upDownPreference == UpDownPreference_t.Down)
                        score += 1;
                }
                else
                {
                    if (upDownPreference == UpDownPreference_t.Up)
                        score += 1;
                }
            }

            return score;
        }

        /// <summary>
        /// Sets iiBestCover to the position within coverList, not the cover index, of the
        /// highest-scoring entry; the indices are looked up in allCoverSpots. Ties keep the first,
        /// since only a strictly higher score replaces it. A single entry gives 0 without scoring,
        /// and an empty list gives -1.
        /// </summary>
        public void BestCoverFromPreferences( List<int> coverList, 
                                              UpDownPreference_t upDownPreference, LeftRightPreference_t leftRightPreference, out int iiBestCover)
        {
            int scoreMax = -1;
            iiBestCover = -1;
            if (coverList.Count == 1)
            {
                iiBestCover = 0;
            }
            else
            {
                for (int ii = 0; ii < coverList.Count; ++ii)
                {
                    var iCover = coverList[ii];
                    var cover = allCoverSpots[iCover];

                    var score = getPreferenceScore(cover, upDownPreference, leftRightPreference);
                    
                    if (score > scoreMax)
                    {
                        scoreMax = score;
                        iiBestCover = ii;
                    }
                }   
            }
        }

        /// <summary>
        /// Same selection over Cover objects; an empty list gives -1, and there is no single-entry
        /// shortcut.
        /// </summary>
        public void BestCoverFromPreferences( List<Cover> coverList, 
                                              UpDownPreference_t upDownPreference, LeftRightPreference_t leftRightPreference, out int iiBestCover)
        {
            int scoreMax = -1;
            iiBestCover = -1;
            for (int ii = 0; ii < coverList.Count; ++ii)
            {
                var cover = coverList[ii];
                var score = getPreferenceScore(cover, upDownPreference, leftRightPreference);
                
                if (score > scoreMax)
                {
                    scoreMax = score;
                    iiBestCover = ii;
                }
            }   
        }

        /// <summary>
        /// Returns the stored set for inputPos's cell, or null if the cell has none. The set is the
        /// dictionary's own instance, so changing it changes later lookups.
        /// </summary>
        public HashSet<ushort> AllNearCovers(Vector3 inputPos)
        {
            var key = GenerateKey(inputPos);
            HashSet<ushort> val;
            if (!allCoversDico.TryGetValue(key, out val))
                return null;
            return val;
        }

        /// <summary>
        /// Draws a line from the cover's Location to its out-head point and a box 0.2 wide around
        /// that point, both in the side-cover colour.
        /// </summary>
        public static void DisplayOutHeadPosition( Cover cover, CoverEnvironmentComponent coverEnv )
        {
            var vol = Vector3.One * 0.1f;
            var p = cover.OutHeadPosition(coverEnv);
            DrawDebug.DrawLine( cover.Location, p, CoverEnvironmentComponent.ColorSideCover );
            DrawDebug.DrawAABB( p - vol, p + vol, CoverEnvironmentComponent.ColorSideCover );
        }

        /// <summary>
        /// Records the same shapes as DisplayOutHeadPosition into debugStruct instead of drawing
        /// them immediately.
        /// </summary>
        public static void DebugStructAddOutHeadPosition( Cover cover, CoverEnvironmentComponent coverEnv, DebugStruct debugStruct )
        {
            var vol = Vector3.One * 0.1f;
            var p = cover.OutHeadPosition(coverEnv);
            debugStruct.Lines.Add( new DebugLine( cover.Location, p, CoverEnvironmentComponent.ColorSideCover ) );
            debugStruct.AABB.Add( new DebugAABB( p - vol, p + vol, CoverEnvironmentComponent.ColorSideCover ) );
        }

        public void DrawCover(Cover cover, float radius, Color c, bool showLookAt, bool showOutHead)
        {
            DrawDebug.DrawCircle( cover.Location, radius, c );
            if (showLookAt)
                DrawDebug.DrawLine(cover.Location, cover.LookAt, c);
            if (showOutHead)
                DisplayOutHeadPosition( cover, this );
        }

        /// <summary>
        /// Draws baked data in the editor: corners as circles of radius 0.1, covers by kind, and
        /// the recorded debug lines and vectors. A side cover is drawn green only when it is also
        /// low; a high side cover falls to the high-cover branch and is drawn cyan at radius 0.15.
        /// </summary>
        public override void OnEditorUpdate()
        {
            base.OnEditorUpdate();

            if (ShowIntersections)
            if (corners != null)
            {
                foreach (var v in corners)
                    DrawDebug.DrawCircle( v, 0.1f, CoverEnvironmentComponent.ColorIntersection );
            }

            if (ShowSideCovers || ShowLowCovers || ShowHighCovers)
            {
                Color c = Color.White;
                float radius = 0.1f;

                foreach (var cover in allCoverSpots)
                {
                    if (ShowSideCovers && cover.IsSideCover && cover.IsLowCover)
                    {
                        c = CoverEnvironmentComponent.ColorSideCover;
                        radius = 0.1f;
                        DrawCover(cover, radius, c, ShowLookAt, ShowOutHead);
                    }
                    else if (ShowLowCovers && cover.IsLowCover && !cover.IsSideCover)
                    {
                        c = CoverEnvironmentComponent.ColorLowCover;
                        radius = 0.1f;
                        DrawCover(cover, radius, c, ShowLookAt, ShowOutHead);
                    }
                    else if (ShowHighCovers && !cover.IsLowCover)
                    {
                        c = CoverEnvironmentComponent.ColorHighCover;
                        radius = 0.15f;
                        DrawCover(cover, radius, c, ShowLookAt, ShowOutHead);
                    }
                }
            }

            if (ShowDebugVectors)
            {
                if (debug_listLines != null)
                    foreach (var v in debug_listLines)
                        v.Draw();

                if (debug_listVectors != null)
                    foreach (var l in debug_listVectors)
                        l.Draw();
            }
        }



        #endregion

        //------------------------------------------
        // BAKING
        //------------------------------------------
        #region BAKING

        [Verb]
        public void BakeCovers()
        {
            Bake();
        }

        /// <summary>
        /// Full bake, which requires parkourBaker. Corners and side covers come first and are
        /// filtered against corners and the ground. Jump-link covers are then appended and
        /// filtered, and only after that is the grid built and saved, because the dictionary stores
        /// list positions.
        /// </summary>
        public void Bake()
        {
            // Runs the bake under the high-resolution resource type; the previous type is restored
            // at the end.
            var currentRes = GameBakeUtils.SwitchToResType( GameBakeUtils.ResType.HighResOnly, World );

            if (parkourBaker.Contours == null || parkourBaker.Contours.Count == 0)
                parkourBaker.Bake();

            // Replaces the list rather than clearing it, so anyone still holding the old list
            // keeps the old covers.
            allCoverSpots = new List<Cover>();

            var watch = new Stopwatch();
            watch.Start();
            if (debug_listLines == null)
                debug_listLines = new List<DebugLine>();

            if (debug_listVectors == null)
                debug_listVectors = new List<DebugVector>();

            if (debug_listCircles == null)
                debug_listCircles = new List<DebugCircle>();

            debug_listLines.Clear();
            debug_listVectors.Clear();
            debug_listCircles.Clear();

            // A fresh list, so duplicate corners are only detected within this bake.
            corners = new List<Vector3>();

            foreach (var edges in parkourBaker.Contours)
            {
                var cnt = edges.Count;

                var intersection = Vector3.Zero;
                // Each edge is first tested against the next edge as a shared corner. If that
                // fails (not a right angle, or the corner already exists), it is tested against
                // the edge after next, whose corner is the point on the first edge's line nearest
                // to the third edge's line. The empty branches exist only so the second test runs
                // when the first fails.
                for (int iEdge = 0; iEdge < cnt - 2; ++iEdge)
                {
                    if (extractIntersection( edges[iEdge], edges[iEdge+1], true, out intersection ))
                    { }
                    else if (extractIntersection( edges[iEdge], edges[iEdge+2], false, out intersection ))
                    {}
                    else
                    {}
                }
                // The loop stops before the last two edges, so the wrap-around pairs are tested
                // here. (cnt-2, cnt-1) is contiguous; (cnt-2, 0), (cnt-1, 0) and (cnt-1, 1) take
                // the nearest-point path, since only an index difference of exactly 1 counts as
                // contiguous. For a single-edge contour only (0, 0) passes the bounds check, and
                // an edge against itself gives opposite directions that fail rightAngle.
                extractIntersection( edges, cnt-2, cnt-1, out intersection );
                extractIntersection( edges, cnt-2, 0, out intersection );
                extractIntersection( edges, cnt-1, 0, out intersection );
                extractIntersection( edges, cnt-1, 1, out intersection );
                
            }
            // Side covers sit 0.9 along a wall and about 0.5 off it, roughly 1.03 from their own
            // corner with the defaults, so they survive the 0.891 radius unless another corner is
            // nearer.
            filterListDistMin( allCoverSpots, corners, this.MarginFromIntersection * FilterMinDistanceRatio_SideCovers, true );
            // Runs before the jump-link covers are added, so only corner covers are checked
            // against the nav mesh.
            filterPositionsListOnTheGround( allCoverSpots );

            // Reserves room for one cover per jump-over link.
            allCoverSpots.Capacity = allCoverSpots.Count + parkourBaker.JumpOverLinks.Count;

            foreach (var link in parkourBaker.JumpOverLinks)
            {
                var realLink = link;
                // The cover faces along the link's landing range, from Min to Max, and sits
                // CoverBackFromWall_Low along that direction from the link start. With the
                // defaults, p lies 0.5 before Start, and lookAt lies 0.5 past Start and 1.6
                // higher.
                var dir = (realLink.LandingRange.Max - realLink.LandingRange.Min).GetNormalized();
                var p = realLink.Start + dir * CoverBackFromWall_Low;
                var lookAt = p + dir * RayCastLength + Vector3.Up * LookAtHeight_High;
                var cover = new Cover( p, lookAt);
                allCoverSpots.Add( cover );
            }

            // Drops non-side covers within 1.35 of a corner, then thins non-side covers closer
            // than 0.2 to each other; side covers are untouched by both.
            filterListDistMin( allCoverSpots, corners, this.MarginFromIntersection * FilterMinDistanceRatio_LowCovers, false );
            filterListDistMin( allCoverSpots, FilterMinDistance_Between2LowCovers, false );

            
            // The dictionary is built from the final, filtered list, and the save writes that list
            // and that dictionary together.
            buildCoverDictionaries();
            saveBakedData();

            GameBakeUtils.SwitchToOriginal( currentRes );
            watch.Stop();
        }

        /// <summary>
        /// Removes each cover for which the first NavMeshComponent's GetHeight, queried at the
        /// cover Location with -1000 as second argument, exceeds 0.1; with no nav mesh nothing is
        /// removed. Removing without advancing i keeps the scan on the element that moved into slot
        /// i.
        /// </summary>
        private void filterPositionsListOnTheGround( List<Cover> listToFilter)
        {
            var navMesh = World.Root.AllActiveComponents.OfType<NavMeshComponent>().FirstOrDefault();

            if (navMesh != null)
            {
                for (int i = 0; i < listToFilter.Count; )
                {
                    if (navMesh.GetHeight( listToFilter[i].Location, -1000.0f ) > 0.1f)
                        listToFilter.RemoveAt(i);
                    else
                        ++i;
                }
            }
        }

        /// <summary>
        /// Drops a cover of the chosen kind when a later cover of the same kind lies closer than
        /// distMin, so from each close pair the later one survives. Covers of the other kind are
        /// neither removed nor compared. The cost is quadratic in the list length.
        /// </summary>
        private void filterListDistMin( List<Cover> listToFilter, float distMin, bool filterIsSideCover )
        {
            var dd = distMin * distMin;
            for (int i = 0; i < listToFilter.Count;)
            {
                bool removeIt = false;
                if (listToFilter[i].IsSideCover == filterIsSideCover)
                {
                    for (int j = i+1; j < listToFilter.Count; ++j)
                    {
                        if (listToFilter[j].IsSideCover == filterIsSideCover)
                        {
                            var pj = listToFilter[j].Location;
                            if (pj.DistanceSq(listToFilter[i].Location) < dd)
                            {
                                removeIt = true;
                                break;
                            }
                        }
                    }
                }
                
                if (removeIt)
                    listToFilter.RemoveAt(i);
                else
                    ++i;
            }
        }

        /// <summary>
        /// Drops covers of the chosen kind that lie closer than distMin to any reference point;
        /// distances are compared squared.
        /// </summary>
        private void filterListDistMin( List<Cover> listToFilter, List<Vector3> listRef, float distMin, bool filterIsSideCover )
        {
            var dd = distMin * distMin;
            for (int i = 0; i < listToFilter.Count;)
            {
                bool removeIt = false;
                if (listToFilter[i].IsSideCover == filterIsSideCover)
                {
                    for (int j = 0; j < listRef.Count; ++j)
                    {
                        if (listRef[j].DistanceSq(listToFilter[i].Location) < dd)
                        {
                            removeIt = true;
                            break;
                        }
                    }
                }

                if (removeIt)
                    listToFilter.RemoveAt(i);
                else
                    ++i;
            }
        }

        /// <summary>
        /// Probes for a wall beside a corner and adds a side cover if one is found. posCover first
        /// moves by CoverBackFromWall_Side along v_throughWall, 0.5 away from the wall with the
        /// default -0.5. The ray then runs RayCastLength (1) toward the wall at probe height,
        /// ending 0.5 past the original spot. A Staff hit adds the cover with its look-at point at
        /// the ray's end, lifted to look height; a miss only records debug shapes.
        /// </summary>
        private void hlp_OneSideCover(Vector3 posCover, bool isLowCover, Vector3 v_throughWall, bool leftRightSens)
        {
            posCover += CoverBackFromWall_Side * v_throughWall;

            Vector3 p_along_H, p_along_LookAt;

            if (isLowCover)
            {
                p_along_H = Vector3.Up * LittleUpHeight;
                p_along_LookAt = Vector3.Up * LookAtHeight_Low;
            }
            else
            {
                p_along_H = Vector3.Up * MiddleUpHeight;
                p_along_LookAt = Vector3.Up * LookAtHeight_High;
            }

            var rayCast = new Line3( posCover + p_along_H, posCover + v_throughWall * RayCastLength + p_along_H );
            if ( World.CollideAnyWithLine( rayCast, CollisionMask.Staff ) )
            {
                debug_listLines.Add( new DebugLine( rayCast, colorColisionOK ) );
                var lookAt = posCover + v_throughWall * RayCastLength + p_along_LookAt;
                var cover =  new Cover( posCover, lookAt, isLowCover, true, leftRightSens);
                allCoverSpots.Add( cover );
            }
            else
            {
                debug_listLines.Add( new DebugLine( rayCast, colorColisionKO ) );
                debug_listCircles.Add( new DebugCircle(posCover, 0.1f,  colorColisionKO) );
            }
        }

        private void hlp_addLowAndHighCovers(Vector3 posCover, Vector3 alongWall1, Vector3 alongWall2, Vector3 V_UP, bool leftRightSens)
        {
            // The cross product of the first wall direction with V_UP is horizontal and
            // perpendicular to that wall. It is used only when it points toward the second wall
            // (positive dot product); otherwise no cover is made for this wall and two debug rays
            // mark the case.
            var v_throughWall = alongWall1.Cross(V_UP);

            if (v_throughWall.Dot(alongWall2) > 0)
            {
                v_throughWall.Normalize();
                // Low and high probes run separately, so a wall may yield a low cover, a high
                // cover, both or neither.
                hlp_OneSideCover(posCover, true, v_throughWall, leftRightSens);
                hlp_OneSideCover(posCover, false, v_throughWall, leftRightSens);
            }
            else
            {
                var posDebug = Vector3.Up * LittleUpHeight;
                var ray1 = new Line3( posCover + posDebug, posCover + v_throughWall.GetNormalized() * RayCastLength + posDebug );
                var ray2 = new Line3( posCover + posDebug, posCover + alongWall2.GetNormalized() * RayCastLength + posDebug );

                debug_listLines.Add( new DebugLine( ray1, colorSameSign1 ) );
                debug_listLines.Add( new DebugLine( ray2, colorSameSign2 ) );
                debug_listCircles.Add( new DebugCircle(posCover, 0.1f,  colorColisionKO) );
            }
        }

        /// <summary>
        /// Registers a corner and places side covers on both of its walls. Returns false without
        /// changing anything when an existing corner is within MinDistanceBetweenCorners, which
        /// stops the overlapping pair tests in Bake from creating the same corner twice.
        /// </summary>
        private bool addIntersectionAndSideCoverSpots(Vector3 intersection, Vector3 alongWall1, Vector3 alongWall2)
        {
            var MMM = MinDistanceBetweenCorners * MinDistanceBetweenCorners;
            foreach (var c in corners)
            {
                if (c.DistanceSq(intersection) < MMM)
                    return false;
            }

            corners.Add(intersection);

            alongWall1.Normalize();
            alongWall2.Normalize();

            // With the defaults, each cover position starts 0.9 along its wall from the corner
            // before hlp_OneSideCover moves it off the wall.
            var posCover1 = intersection + alongWall1 * this.MarginFromIntersection;
            var posCover2 = intersection + alongWall2 * this.MarginFromIntersection;

            debug_listVectors.Add( new DebugVector( intersection, intersection + alongWall1, colorAlongWall1 ) );
            debug_listVectors.Add( new DebugVector( intersection, intersection + alongWall2, colorAlongWall2 ) );


            // Choosing +Up or -Up flips the cross product in hlp_addLowAndHighCovers; the defaults
            // give -Up for the first wall and +Up for the second.
            Vector3 v_UP_for_1;
            if (cst_crossSign1)
            v_UP_for_1 = Vector3.Up;
            else
            v_UP_for_1 = -Vector3.Up;

            Vector3 v_UP_for_2;
            if (cst_crossSign2)
            v_UP_for_2 = Vector3.Up;
            else
            v_UP_for_2 = -Vector3.Up;

            hlp_addLowAndHighCovers(posCover1, alongWall1, alongWall2, v_UP_for_1, cst_leftRightSens);
            // For the second wall the roles are swapped and the left/right flag is negated, so the
            // two walls' side covers get opposite IsLeftCover values.
            hlp_addLowAndHighCovers(posCover2, alongWall2, alongWall1, v_UP_for_2, (!cst_leftRightSens));

            return true;
        }


        /// <summary>
        /// Passes only when the measured angle d is within AngleThreshold of +90; with the default
        /// 10, d must lie between 80 and 100, so a value of -90 does not pass.
        /// </summary>
        bool rightAngle(Vector3 v1, Vector3 v2)
        {
            float d = Vector3.AngleAroundAxis(v1, v2, Vector3.Up).Degrees;
            return GameMath.Abs(90.0f - d) < AngleThreshold;
        }

        /// <summary>
        /// Bounds-checked wrapper. Contiguity is decided only by iEdge2 - iEdge1 == 1, so
        /// wrap-around neighbours such as (last, 0) take the nearest-point path. Out-of-range
        /// indices give false and a zero intersection.
        /// </summary>
        bool extractIntersection(List<ParkourBakerComponent.Edge> contour, int iEdge1, int iEdge2, out Vector3 intersection)
        {
            var contiguous = (iEdge2 - iEdge1) == 1;
            if( iEdge1 >= 0 && iEdge1 < contour.Count
                && iEdge2 >= 0 && iEdge2 < contour.Count)
            {
                return extractIntersection( contour[iEdge1], contour[iEdge2], contiguous, out intersection);
            }

            intersection = Vector3.Zero;
            return false;
        }

        // intersection out
        bool extractIntersection(ParkourBakerComponent.Edge edge1, ParkourBakerComponent.Edge edge2, bool contiguous, out Vector3 intersection )
        {
            // edge1Dir runs from edge1.q back to edge1.p, and edge2Dir from edge2.p to edge2.q.
            // When edge2 begins at edge1.q, both point away from that shared point along their
            // walls, matching how addIntersectionAndSideCoverSpots offsets covers from the corner.
            var edge1Dir = edge1.p - edge1.q;
            var edge2Dir = edge2.q - edge2.p;

            if (rightAngle(edge1Dir, edge2Dir))
            {
                if (contiguous)
                {
                    // For neighbouring edges the corner is taken as edge1's end point.
                    intersection = edge1.q;

                    // False here means a duplicate corner, which lets Bake try the edge-after-next
                    // pairing.
                    if (!addIntersectionAndSideCoverSpots(intersection, edge1Dir, edge2Dir))
                        return false;
                }
                else
                {
                    var l1 = new Line3( edge1.p, edge1.q );
                    var l2 = new Line3( edge2.p, edge2.q );

                    // For edges one apart, the corner is the point on edge1's line nearest to
                    // edge2's line.
                    intersection = l1.NearestPointToLine( l2 );
                
                    if (!addIntersectionAndSideCoverSpots(intersection, edge1Dir, edge2Dir))
                        return false;
                }

                return true;
            }
            else
            {
                intersection = Vector3.Zero;
                return false;
            }
        }


        #endregion

        #region SAVE & LOAD
        /// <summary>
        /// Handle to the baked file, created in the constructor; it carries the version and hash
        /// written with the data.
        /// </summary>
        BakedData bakedData;

        /// <summary>
        /// Written with the data and passed to BakedData.IsDirty together with the current hash.
        /// </summary>
        private const int saveVersion = 5;

        /// <summary>
        /// Asks BakedData whether the stored data is stale for this version and the current
        /// GetHashCodeForCovers value.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return bakedData.IsDirty( saveVersion, GetHashCodeForCovers() );
            }
        }

        /// <summary>
        /// Writes the version and hash, then the cover list, then the dictionary; loadBakedData
        /// reads the two sections in the same order. Counts are written as ushort, so more than
        /// 65535 covers or dictionary keys would be truncated in the file.
        /// </summary>
        private void saveBakedData()
        {
            bakedData.Version = saveVersion;
            bakedData.Hash = GetHashCodeForCovers();
            
            using (var stream = bakedData.Write())
            using (var bw = new BinaryWriter( stream ))
            {
                saveCoverSpots(allCoverSpots, bw);
                saveDico(allCoversDico, bw);
            }
        }

        /// <summary>
        /// The ushort count comes first, then each cover in the layout read by Cover.Read.
        /// </summary>
        private void loadCoverSpots(out List<Cover> coverSpots, BinaryReader br)
        {
            var count = br.ReadUInt16();
            coverSpots = new List<Cover>(count);

            for (ushort i=0; i<count; ++i)
                coverSpots.Add(new Cover(br));
        }

        /// <summary>
        /// Reads each key, then its set size, then that many ushort indices, mirroring saveDico.
        /// </summary>
        private void loadDico(out Dictionary<DicoKey, HashSet<ushort>> coversDico, BinaryReader br)
        {
            var count = br.ReadUInt16();
            coversDico = new Dictionary<DicoKey, HashSet<ushort>>(count);

            DicoKey dicoKey;
            // do not forget to init hashSet!
            for (ushort i = 0; i < count; ++i)
            {
                dicoKey = new DicoKey( br );
                var setCount = br.ReadUInt16();

                var hashSet = new HashSet<ushort>();
                for (ushort j=0; j< setCount; ++j)
                    hashSet.Add( br.ReadUInt16() );
                coversDico[dicoKey] = hashSet;
            }
        }

        /// <summary>
        /// Returns false when no baked file exists and leaves the current lists untouched.
        /// Otherwise it replaces allCoverSpots and allCoversDico with the file's contents, reading
        /// through a 1 KB buffer.
        /// </summary>
        private bool loadBakedData()
        {

            if (!bakedData.Exists)
                return false;

            using (var stream = bakedData.Read())
            using (var bufferedFileStream = new BufferedStream(stream, 1024))
            using (var br = new BinaryReader( bufferedFileStream ) )
            {
                loadCoverSpots(out allCoverSpots, br);
                loadDico(out allCoversDico, br);
            }
            
            return true;
        }

        private void saveCoverSpots(List<Cover> coverSpots, BinaryWriter bw)
        {
            bw.Write( (ushort) coverSpots.Count );
            foreach( var coverSpot in coverSpots)
                coverSpot.Write(bw);
        }


        private void saveDico(Dictionary<DicoKey, HashSet<ushort>> dico, BinaryWriter bw)
        {
            bw.Write( (ushort) dico.Count );
            foreach (var kp in dico)
            {
                var key = kp.Key;
                var val = kp.Value;

                key.Write( bw );
                bw.Write( (ushort) val.Count );
                foreach (var iCover in val)
                    bw.Write(iCover);
            }
        }

        /// <summary>
        /// Called from OnStart. After a successful load the dictionary is rebuilt from the loaded
        /// spots, which clears the loaded dictionary and refills it using the current grid steps;
        /// with no file, nothing changes.
        /// </summary>
        private void init()
        {
            if (!loadBakedData())
            {
            }
            else
            {
                buildCoverDictionaries();
            }
        }
        #endregion

        #region TMP
        /// <summary>
        /// Finds the first ParkourBakerComponent in the world, which Bake depends on.
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();

            parkourBaker = this.World.Root.AllComponents.OfType<ParkourBakerComponent>().FirstOrDefault();
        }
        #endregion

        /// <summary>
        /// Sets all three grid steps to 4, giving semiperiods of 2, before any key can be
        /// generated, and creates the BakedData handle.
        /// </summary>
        public CoverEnvironmentComponent()
        {
            CoverDico_Grid_StepX = 4.0f;
            CoverDico_Grid_StepY = 4.0f;
            CoverDico_Grid_StepZ = 4.0f;

            bakedData = BakedData.Create(this);
        }

        public override void OnStart()
        {
            base.OnStart();
            init();
        }

        /// <summary>
        /// Combines the nav mesh's mesh hash with the grid steps and the bake parameters listed;
        /// with no nav mesh the value comes from HashSum.Default. Settings outside this list do not
        /// change the hash. Like Bake, it runs under the high-resolution resource type and restores
        /// the previous one afterwards.
        /// </summary>
        public int GetHashCodeForCovers()
        {
            var navMesh = World.Root.AllComponents.OfType<NavMeshComponent>().FirstOrDefault();
            var hs = HashSum.Default;
            var currentRes = GameBakeUtils.SwitchToResType( GameBakeUtils.ResType.HighResOnly, World );
            if (navMesh != null)
                hs = HashSum.FromObjects(navMesh.GetMeshesHash(),
                                              CoverDico_Grid_StepX,
                                              CoverDico_Grid_StepY,
                                              CoverDico_Grid_StepZ,
                                              MinDistanceBetweenCorners,
                                              AngleThreshold,
                                              MarginFromIntersection,
                                              FilterMinDistanceRatio_SideCovers,
                                              FilterMinDistanceRatio_LowCovers,
                                              FilterMinDistance_Between2LowCovers,
                                              RayCastLength);

            GameBakeUtils.SwitchToOriginal( currentRes );
            return hs.Value;
        } 

        #region RUNTIME USE OF BAKED DATA
        /// <summary>
        /// Checks whether a target can be engaged from a cover, using the horizontal facing
        /// direction and the horizontal direction from the out-head point to the target. Example
        /// with the defaults: 20 degrees is valid, 30 degrees is valid with shouldStickToWall, and
        /// 50 degrees is rejected.
        /// </summary>
        public bool ValidateCover(Cover cover, Vector3 targetPos, out bool shouldStickToWall)
        {
            var coverDir = (cover.LookAt - cover.Location).WithUp(0);
            var targetDir  = (targetPos - cover.OutHeadPosition(this)).WithUp(0);
            
            shouldStickToWall = false;

            // A target behind the facing direction (negative dot product) is rejected before any
            // angle is measured.
            if (coverDir.Dot(targetDir) < 0)
                return false;

            var aroundUp = Vector3.AngleAroundAxis( coverDir, targetDir, Vector3.Up );
            var aroundUpDegrees = GameMath.Abs(aroundUp.Degrees);
            if (aroundUpDegrees < AngleValidCoverToTarget_Large)
            {
                if (aroundUpDegrees > AngleValidCoverToTarget_Small)
                    shouldStickToWall = true;
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region COVER DEBUG
        /// <summary>
        /// Draws every cover registered in position's grid cell: high covers at radius 0.17 in
        /// cyan, low side covers at 0.12 in green, and other low covers at 0.12 in yellow.
        /// </summary>
        public void ShowNearCovers(Vector3 position)
        {
            var key = GenerateKey(position);
            HashSet<ushort> nearCovers;
            if (allCoversDico.TryGetValue(key, out nearCovers))
            {
                foreach (var iNearCover in nearCovers)
                {
                    var cover = this.allCoverSpots[iNearCover];

                    var p = cover.Location;
                    float r;
                    Color c;
                    if (!cover.IsLowCover)
                    {
                        r = 0.17f;
                        c = ColorHighCover;
                    }
                    else if (cover.IsSideCover)
                    {
                        r = 0.12f;
                        c = ColorSideCover;
                    }
                    else
                    {
                        r = 0.12f;
                        c = ColorLowCover;
                    }

                    DrawDebug.DrawCircle( p, r, c );
                }
            }
        }
        #endregion
    }

}
