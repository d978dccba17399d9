using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;

        [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), DebuggerNonUserCode]
	internal sealed class Resources2
	{
		internal Resources2()
	{
	}

		internal static ResourceManager GetResourceManager()
		{
			if (object.ReferenceEquals(Resources2.resourceManager, null))
			{
				Resources2.resourceManager = new ResourceManager(StringTable.GetString(2013243981), typeof(Resources2).Assembly);
			}
			return Resources2.resourceManager;
		}

		internal static CultureInfo GetResourceCulture()
		{
			return Resources2.resourceCulture;
		}

		internal static void SetResourceCulture(CultureInfo value)
		{
			Resources2.resourceCulture = value;
		}

		internal static Bitmap GetBitmapOne()
		{
			object @object = Resources2.GetResourceManager().GetObject(StringTable.GetString(2013244837), Resources2.resourceCulture);
			return (Bitmap)@object;
		}

		internal static Bitmap GetBitmapTwo()
		{
			object @object = Resources2.GetResourceManager().GetObject(StringTable.GetString(2013244817), Resources2.resourceCulture);
			return (Bitmap)@object;
		}

		internal static Bitmap GetBitmapThree()
		{
			object @object = Resources2.GetResourceManager().GetObject(StringTable.GetString(2013247919), Resources2.resourceCulture);
			return (Bitmap)@object;
		}

		internal static Bitmap GetBitmapFour()
		{
			object @object = Resources2.GetResourceManager().GetObject(StringTable.GetString(2013244803), Resources2.resourceCulture);
			return (Bitmap)@object;
		}

		private static ResourceManager resourceManager;

		private static CultureInfo resourceCulture;
	}
