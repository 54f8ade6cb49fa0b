using System;

namespace QuaraVio.NitroChimpWTCore.Model
{
    /// <summary>
    /// A gatcha (surprise box) table: the prizes a draw can give.
    /// </summary>
    [Serializable]
    public class GatchaTable
    {
        private string tableId;
        private GatchaTableItem[] gatchaItems = new GatchaTableItem[0];

        public string TableId
        {
            get { return tableId; }
            set { tableId = value; }
        }

        public GatchaTableItem[] GatchaItems
        {
            get { return gatchaItems; }
            set { gatchaItems = value; }
        }
    }
}
