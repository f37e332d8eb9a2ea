/*
 * Namespaces that files of this project (and of the app) import with a using directive but take no
 * type from. Declaring them lets those directives stand as written.
 */
namespace Elnorex.Common { }
namespace Elnorex.Core { }
namespace Elnorex.Extensions { }
namespace Elnorex.Extensions.Timezones { }
namespace Elnorex.Extensions.Units { }
namespace Elnorex.Models.Api.Alerts { }
namespace Elnorex.Models.Api.Rules { }
namespace Elnorex.Models.Api.SchedulingAndManualTasks { }
namespace Elnorex.Models.Farm { }
namespace Elnorex.Models.Identity { }
namespace Elnorex.Models.Interfaces { }
namespace Elnorex.Models.Notifications { }
namespace Elnorex.Models.Sql { }
namespace Elnorex.Models.User { }
namespace Elnorex.Services.Logging { }
namespace Elnorex.Services.ObjectMapping.Native { }
