using System.Collections.Generic;
namespace Game{ 
    internal partial class CaptureZoneAnimator :  Ixtarex.Engine.Component, Ixtarex.Aspects.IFastAccess
    {
        private Phase currentPhase;
        private Ixtarex.Engine.EmbeddedAnimatorComponent embeddedAnimatorComponent;
        private ZoneControlCaptureZoneComponent captureZone;
        private MultiplayerComponent multiplayer;
        private static Dictionary<Ixtarex.Aspects.FastTokenKey, int> __FastAccessMap;

        void Ixtarex.Aspects.IFastAccess.SetFastValue(int token, int level, object value)
        {
            if (level != 0) { __n93c51a8a61f0a7dde6eca4fe(token, level - 1, value); return; }
            switch (token)
            {
                case 1:
                    currentPhase = (Phase) value;
                    break;
                case 2:
                    embeddedAnimatorComponent = (Ixtarex.Engine.EmbeddedAnimatorComponent) value;
                    break;
                case 3:
                    captureZone = (ZoneControlCaptureZoneComponent) value;
                    break;
                case 4:
                    multiplayer = (MultiplayerComponent) value;
                    break;
                case 5:
                    this.BlueColor = (Ixtarex.Engine.Color)value;
                    break;
                case 6:
                    this.RedColor = (Ixtarex.Engine.Color)value;
                    break;
                case 7:
                    this.NeutralColor = (Ixtarex.Engine.Color)value;
                    break;
                default:  throw new Ixtarex.Aspects.FastAccessException(token);
            }
        }
        
        object Ixtarex.Aspects.IFastAccess.GetFastValue(int token, int level)
        {
            if (level != 0) return __n7e112281d370f3d69a0cd4d1(token, level - 1); 
            switch (token)
            {
                case 1:
                    return currentPhase;
                case 2:
                    return embeddedAnimatorComponent;
                case 3:
                    return captureZone;
                case 4:
                    return multiplayer;
                case 5:
                    return this.BlueColor;
                case 6:
                    return this.RedColor;
                case 7:
                    return this.NeutralColor;
                default:  throw new Ixtarex.Aspects.FastAccessException(token);
            }
        }
        
        protected static int lmu(Ixtarex.Aspects.FastTokenKey fastTokenKey, int level)
        {
            if (__FastAccessMap == null)
                __FastAccessMap = new Dictionary<Ixtarex.Aspects.FastTokenKey, int>(7)
                    {
                        {
                            new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CaptureZoneAnimator", "currentPhase"), 1
                        },
                        {
                            new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CaptureZoneAnimator", "embeddedAnimatorComponent"), 2
                        },
                        {
                            new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CaptureZoneAnimator", "captureZone"), 3
                        },
                        {
                            new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.CaptureZoneAnimator", "multiplayer"), 4
                        },
                        {
                            new Ixtarex.Aspects.FastTokenKey(
                                "[Game.dll]Game.CaptureZoneAnimator", "BlueColor"), 5
                        },
                        {
                            new Ixtarex.Aspects.FastTokenKey(
                                "[Game.dll]Game.CaptureZoneAnimator", "RedColor"), 6
                        },
                        {
                            new Ixtarex.Aspects.FastTokenKey(
                                "[Game.dll]Game.CaptureZoneAnimator", "NeutralColor"), 7
                        },
                    };
            int token;
            if (!__FastAccessMap.TryGetValue(fastTokenKey, out token)) 
                token = __ne3d4c169e652bd281002979e(fastTokenKey, level + 1); 
            else 
                token |= (level << 24);
            
            return token;
        }
    }
}
