// Namespaces that the files import but that hold none of the types they use here; declaring them
// lets those using directives bind.
namespace Zenletia.Android.Storage { }
namespace Zenletia.BugReport { }
namespace Zenletia.Common.PhotoEdit { }
namespace Zenletia.Lib { }
namespace Zenletia.Magictower { }
namespace Zenletia.Model.Log { }
namespace Zenletia.MstData { }
namespace Zenletia.Net.Http { }
namespace Zenletia.Network { }
namespace Zenletia.Packet { }
namespace Zenletia.Server { }
namespace Zenletia.Service.IAP.Simple { }
namespace Zenletia.StageDetail { }
namespace Zenletia.Storage { }
namespace Zenletia.Sugoroku { }
namespace Zenletia.Support.ABTest { }
namespace Zenletia.Support.Holder { }
namespace Zenletia.Support.Json { }
namespace Zenletia.Support.Partical { }
namespace Zenletia.Support.Util { }
namespace Zenletia.TableMaster { }
namespace Zenletia.Tools { }
namespace Zenletia.UpgradePacks { }
namespace Zenletia.UserTag { }
namespace Zenletia.View.Evolution { }
namespace Zenletia.World.Purchaser { }
