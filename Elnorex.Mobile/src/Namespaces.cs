/*
 * Namespaces that files of the app import with a using directive but take no type from. Declaring
 * them lets those directives stand as written.
 */
namespace Elnorex.Mobile.Areas.Devices.RulesDetail.ViewModels.Devices { }
namespace Elnorex.Mobile.Areas.Hardware.Views { }
namespace Elnorex.Mobile.Areas.Login.Views { }
namespace Elnorex.Mobile.Areas.Rules.Dependencies { }
namespace Elnorex.Mobile.Areas.Sensors { }
namespace Elnorex.Mobile.Areas.Sensors.Services { }
namespace Elnorex.Mobile.Areas.Settings.Extensions { }
namespace Elnorex.Mobile.Constants { }
namespace Elnorex.Mobile.Extensions { }
namespace Elnorex.Mobile.Services.SignalR { }
namespace Elnorex.Mobile.Shared { }
namespace Elnorex.Mobile.Utils.Styles { }
namespace Elnorex.Mobile.Views.ContentViews { }
namespace Elnorex.Mobile.Views.Widgets { }
namespace Elnorex.Constants { }
namespace Elnorex.Extensions { }
namespace Elnorex.Models.Exceptions { }
namespace Elnorex.Models.Extensions { }
namespace Elnorex.Models.Settings { }
namespace Elnorex.Products { }
namespace Elnorex.Services.API { }
namespace Elnorex.Services.CloudApi.Models.Extensions { }
namespace Elnorex.Services.Device { }
namespace Elnorex.Services.Units { }
