// Stand-in for the host's control contracts.
namespace Zenrolor.Controls.Base
{
    /// <summary>
    /// How a bound field takes part in the generic data actions.
    /// </summary>
    public enum DbOptionTypes { None, Query, Modify, ModifyNoQuery, Hide }

    /// <summary>
    /// A data control of a designed form, with its binding (design source, table, field).
    /// </summary>
    public interface IBaseControl
    {
        object MCValue { get; set; }
        bool MCEnabled { get; set; }
        object BindDataSource { get; set; }
        string InitDataSource { get; set; }
        string ActionDataSource { get; set; }
        DbOptionTypes DbOptionType { get; set; }
        bool IsValid { get; }
        string DesignSource { get; set; }
        string DataTable { get; set; }
        string DataField { get; set; }
    }

    /// <summary>
    /// A control whose use the role's permissions decide when MCPurview is set.
    /// </summary>
    public interface IPurviewControl
    {
        bool MCPurview { get; set; }
    }
}
