using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

public enum ApplyingStatus
{
    Normal = (int)1, // 申请  
    UserCancel = (int)2, // 用户放弃
    UserUpdate = (int)3, //用户修改
    AdminCancel = (int)4,    // 管理员取消
    AdminUpdate = (int)5,    // 管理员修改
};

public enum AuditStatus
{
    Pass = (int)1, // 审核通过
    Wait = (int)0, // 等待审核
    Deny = -1,    // 审核不通过
};

public enum ProcessStatus
{
    Normal = (int)1, //结束
    UserCancel = (int)2, // 用户放弃
    UserUpdate = (int)3, //用户修改
    AdminCancel = (int)4,    // 管理员取消
    AdminUpdate = (int)5,    // 管理员修改
};

public enum AppType
{
    overtime = 0,
    leave = 1
};
