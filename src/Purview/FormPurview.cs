namespace Zenrolor.Action.Default.Purview
{
    /// <summary>
    /// 窗体级权限 (a BasForm row)
    /// </summary>
    public class FormPurview : APurview
    {
        public FormPurview(string objID, string formName, string formText, string formType)
            : base(objID, formText, formType) { }
    }
}
