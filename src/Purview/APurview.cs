namespace Zenrolor.Action.Default.Purview
{
    /// <summary>
    /// A permission shown as a node of the permission tree: its ObjID, text and type.
    /// </summary>
    public abstract class APurview
    {
        protected APurview(string objID, string purviewText, string purviewType)
        {
            ObjID = objID;
            PurviewText = purviewText;
            PurviewType = purviewType;
        }

        public string ObjID { get; private set; }
        public string PurviewText { get; private set; }
        public string PurviewType { get; private set; }
    }
}
