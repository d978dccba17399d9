using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace QualaTra.P123.Properties
{
        [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), DebuggerNonUserCode]
	internal sealed partial class Resources
	{
		internal Resources()
	{
	}

		internal static ResourceManager GetResourceManager()
		{
			if (object.ReferenceEquals(Resources.resourceManager, null))
			{
				Resources.resourceManager = new ResourceManager(StringTable.GetString(2013243981), typeof(Resources).Assembly);
			}
			return Resources.resourceManager;
		}

		internal static CultureInfo GetResourceCulture()
		{
			return Resources.resourceCulture;
		}

		internal static void SetResourceCulture(CultureInfo value)
		{
			Resources.resourceCulture = value;
		}

		internal static Bitmap GetListBitmap()
		{
			return (Bitmap)Resources.GetResourceManager().GetObject(StringTable.GetString(2013244837), Resources.resourceCulture);
		}

		internal static Bitmap GetChartBitmap()
		{
			return (Bitmap)Resources.GetResourceManager().GetObject(StringTable.GetString(2013244817), Resources.resourceCulture);
		}

		internal static Bitmap GetDownloadBitmap()
		{
			return (Bitmap)Resources.GetResourceManager().GetObject(StringTable.GetString(2013247919), Resources.resourceCulture);
		}

		internal static Bitmap GetTutorialBitmap()
		{
			return (Bitmap)Resources.GetResourceManager().GetObject(StringTable.GetString(2013244803), Resources.resourceCulture);
		}

		private static ResourceManager resourceManager;

		private static CultureInfo resourceCulture;
	}
}
