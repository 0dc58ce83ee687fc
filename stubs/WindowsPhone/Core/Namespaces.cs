// Stand-in for phone SDK namespaces that the parts name in using directives but take no type from
// (System.Windows.Ink, System.Windows.Documents, System.Windows.Shapes, System.Windows.Media.Effects,
// System.Json, System.ServiceModel.*), and Silverlight's design-time flag.
namespace System.Windows.Ink { internal class Namespace { } }
namespace System.Windows.Documents { internal class Namespace { } }
namespace System.Windows.Shapes { internal class Namespace { } }
namespace System.Windows.Media.Effects { internal class Namespace { } }
namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool { get { return false; } }
    }
}
namespace System.Json { internal class Namespace { } }
namespace System.ServiceModel { internal class Namespace { } }
namespace System.ServiceModel.Web { internal class Namespace { } }
namespace System.ServiceModel.Description { internal class Namespace { } }
namespace System.ServiceModel.Channels { internal class Namespace { } }
