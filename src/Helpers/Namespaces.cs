// Namespaces that files import and that hold no type the code uses.
namespace DNHelper { }
namespace DNHelper.Utilities.DNFramework { }
namespace DNHelper.Utilities.DePager { }
namespace DNHelper.DbFactory { }
namespace DNTScripts { }
namespace DNTUtils { }
namespace SqlNozzle.SqlServer { }
namespace DBAccess { }
namespace Appform.Report { }
namespace Appform.BLL { }
