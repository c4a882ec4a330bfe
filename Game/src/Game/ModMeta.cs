/*
 * Links a mod's static data to the merc holding it and the attachment slot it uses. Id and
 * FullName read Data.Id, returning null and an empty string respectively when Data is null.
 */
using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;

namespace Game
{
    public class ModMeta : GenericElement<string>
    {
        public ModMetaData Data { get; set; }
        public string MercId { get; set; }
        public int SlotId { get; set; } // attachment index on merc (eg: Damian could have 3 slots up to 3 attachments)

        /// <summary>
        /// SlotId defaults to 0, so a mod built without a merc counts as equipped.
        /// </summary>
        public bool IsEquipped => SlotId >= 0;

        //=================== CONSTRUCTORS =================

        public ModMeta()
        {
        }

        public ModMeta(ModMetaData data)
        {
            Data = data;
        }

        public ModMeta(ModMetaData data, Merc.ShortDef merc) : this(data)
        {
            MercId = merc.Id;
            SlotId = merc.GetModSlot(data.Id);
        }

        public string FullName => (Data != null) ? Data.Id : "";
        public string Id => (Data != null) ? Data.Id : null;
    }
}
