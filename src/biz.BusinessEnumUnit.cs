/*
 * Declares the integer codes for business states. ProcessStatus and ApplyingStatus share the same
 * 1 to 5 scheme for normal, cancelled and modified. AuditStatus uses 1, 0 and -1, and AppType
 * tells overtime from leave.
 */
using System.Web;

public enum ProcessStatus
{
    /// <summary>
    /// Normal
    /// </summary>
    Normal = 1,
    /// <summary>
    /// PersonalCancel
    /// </summary>
    UserCancel = 2,
    /// <summary>
    /// PersonalModify
    /// </summary>
    UserUpdate = 3,
    /// <summary>
    /// AdminCancel
    /// </summary>
    AdminCancel = 4,
    /// <summary>
    /// AdminModify
    /// </summary>
    AdminUpdate = 5


}


public enum AppType {

    /// <summary>
    /// Overtime is 0, so an unassigned AppType reads as overtime.
    /// </summary>
    overtime=0,
    leave=1
}

/// <summary>
/// Wait is 0, so an unassigned AuditStatus reads as waiting rather than passed or denied.
/// </summary>
public enum AuditStatus
{
    /// <summary>
    /// 通过
    /// </summary>
    Pass = 1,
    /// <summary>
    /// 等待审核
    /// </summary>
    Wait = 0,
    /// <summary>
    /// 拒绝
    /// </summary>
    Deny = -1
}

/// <summary>
/// 申请书状态(OA专用)
/// </summary>
public enum ApplyingStatus
{
    /// <summary>
    /// 正常
    /// </summary>
    Normal = 1,
    /// <summary>
    /// 个人终止
    /// </summary>
    UserCancel = 2,
    /// <summary>
    /// 个人变更
    /// </summary>
    UserUpdate = 3,
    /// <summary>
    /// 管理员终止
    /// </summary>
    AdminCancel = 4,
    /// <summary>
    /// 管理员变更
    /// </summary>
    AdminUpdate = 5
}
