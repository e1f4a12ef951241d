// Namespaces that files import and that hold no type of their own.
namespace Assets.Scripts.Synonia.Advertisement { }
namespace Assets.Scripts.Synonia.Utils { }
namespace Assets.Scripts.Synonia.UI { }
namespace net.priririx.lines2k.data.skins { }
