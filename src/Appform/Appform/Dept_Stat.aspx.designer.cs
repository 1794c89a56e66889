namespace Appform.Appform
{
    public partial class Dept_Stat
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.DropDownList ddl_year;

        protected global::System.Web.UI.WebControls.DropDownList ddl_dept;

        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
