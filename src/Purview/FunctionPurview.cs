/*
 * Wraps one control-level permission for the tree, passing its id, text and type to APurview.
 */
namespace Zenrolor.Action.Default.Purview
{
    /// <summary>
    /// 控件级权限 (a BasFormFunction row)
    /// </summary>
    public class FunctionPurview : APurview
    {
        public FunctionPurview(string objID, string functionName, string functionText, string functionType)
            : base(objID, functionText, functionType) { }
    }
}
