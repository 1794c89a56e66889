using System.Data;
using System.Web.UI.WebControls;

/// <summary>
/// The department tree of users_dept.
/// </summary>
public static class DeptHelper
{
    public static DataTable GetDept()
    {
        return DBHelper.Instance.ExeDataSet("select id,catname,parentid,orderid from users_dept order by orderid,id").Tables[0];
    }

    /// <summary>
    /// Adds the departments under parentid to the tree, each linking to url?id=.
    /// </summary>
    public static void CreateTreeViewRecursive(TreeView tree, DataTable dt, int parentid, string url)
    {
        AddNodes(tree.Nodes, dt, parentid, url);
    }

    private static void AddNodes(TreeNodeCollection nodes, DataTable dt, int parentid, string url)
    {
        foreach (DataRow row in dt.Select("parentid=" + parentid))
        {
            TreeNode node = new TreeNode(row["catname"].ToString(), row["id"].ToString());
            node.NavigateUrl = url + "?id=" + row["id"];
            nodes.Add(node);
            AddNodes(node.ChildNodes, dt, (int)row["id"], url);
        }
    }
}
