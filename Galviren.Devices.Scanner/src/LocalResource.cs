/*
 * Looks up localized strings for the current UI culture and wraps them in attributes that give the
 * property editor localized display names, descriptions and categories. Each attribute keeps a
 * resource name plus an optional resource type or prefix, and calls LocalResourceManager each time
 * its text is read. With no type it uses this assembly's Resources; with a type it fetches that
 * type's static ResourceManager property by reflection. Without a type, a missing string makes
 * names and categories show the resource name and descriptions show empty text.
 */
using System;
using System.Resources;
namespace Galviren.Devices.Scanner
{
	internal class LocalResourceManager
	{
		private static ResourceManager localResource => global::Galviren.Devices.Scanner.Properties.Resources.ResourceManager;

		public static string GetStringOrNull(string resourceName, Type resourceType)
		{
			// resourceType must have a static ResourceManager property: GetProperty returns null
			// otherwise and GetValue then throws. If the property's value is not a
			// ResourceManager, the as-cast yields null and the lookup returns the bracketed name.
			ResourceManager resourceManager = resourceType.GetProperty("ResourceManager", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(null, null) as ResourceManager;
			return GetStringOrNull(resourceName, resourceManager);
		}

		public static string GetStringOrNull(string resourceName, ResourceManager resourceManager)
		{
			if (resourceManager == null)
			{
				// A missing manager yields a visible marker instead of null, e.g. "Scanner_Type"
				// becomes "[[Scanner_Type]]", so the null fallbacks in the OrEmpty methods never
				// replace it.
				return $"[[{resourceName}]]";
			}
			// GetString returns null when the name is absent, which is what the callers below test
			// for.
			return resourceManager.GetString(resourceName, System.Threading.Thread.CurrentThread.CurrentUICulture);
		}

		public static string GetStringOrEmpty(string resourceName, Type resourceType)
		{
			return GetStringOrNull(resourceName, resourceType) ?? string.Empty;
		}

		public static string GetStringOrEmpty(string resourceName, string prefix, Type resourceType)
		{
			string stringOrNull = GetStringOrNull(resourceName, resourceType);
			if (stringOrNull != null)
			{
				return prefix + stringOrNull;
			}
			return resourceName;
		}

		public static string GetStringOrEmpty(string resourceName, ResourceManager resourceManager = null)
		{
			return GetStringOrNull(resourceName, resourceManager ?? localResource) ?? string.Empty;
		}

		/// <summary>
		/// The prefix is added only on a hit; on a miss the bare resource name comes back without
		/// it. For prefix "Display_BasicCategory" and name "CashPrinter_BasicCategory", a found
		/// text S gives "Display_BasicCategory" followed by S, and a miss gives
		/// "CashPrinter_BasicCategory".
		/// </summary>
		public static string GetStringOrEmpty(string resourceName, string prefix, ResourceManager resourceManager = null)
		{
			string stringOrNull = GetStringOrNull(resourceName, resourceManager ?? localResource);
			if (stringOrNull != null)
			{
				return prefix + stringOrNull;
			}
			return resourceName;
		}
	}
	internal class LocalizedDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
	{
		private readonly string _resourceName;

		private readonly Type _resourceType;

		private readonly string _prefix = string.Empty;

		/// <summary>
		/// Without a type this yields the prefix plus the text, or the bare name on a miss. With a
		/// type it yields the text, empty text on a miss, or the bracketed name if the type's
		/// property is not a ResourceManager.
		/// </summary>
		public override string DisplayName
		{
			get
			{
				if (_resourceType == null)
				{
					return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix);
				}
				return LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
			}
		}

		public LocalizedDisplayNameAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		public LocalizedDisplayNameAttribute(string resourceName, Type resourceType)
		{
			_resourceType = resourceType;
			_resourceName = resourceName;
		}

		/// <summary>
		/// Two string arguments select this constructor, so the first string is the prefix and the
		/// second the resource name; a type cannot be combined with a prefix here.
		/// </summary>
		public LocalizedDisplayNameAttribute(string prefix, string resourceName)
		{
			_resourceName = resourceName;
			_prefix = prefix;
		}
	}
	internal class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		private readonly string _resourceName;

		private readonly Type _resourceType;

		/// <summary>
		/// Without a type a missing description becomes empty text rather than the resource name.
		/// </summary>
		public override string Description
		{
			get
			{
				if (_resourceType == null)
				{
					return LocalResourceManager.GetStringOrEmpty(_resourceName);
				}
				return LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
			}
		}

		public LocalizedDescriptionAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		public LocalizedDescriptionAttribute(string resourceName, Type resourceType)
		{
			_resourceType = resourceType;
			_resourceName = resourceName;
		}
	}
	internal class LocalizedCategoryAttribute : System.ComponentModel.CategoryAttribute
	{
		private readonly string _resourceName;

		private readonly Type _resourceType;

		private readonly string _prefix = string.Empty;

		/// <summary>
		/// This property is declared without override, so it hides the base Category rather than
		/// replacing it. Code reading the attribute as a CategoryAttribute gets the same text through
		/// GetLocalizedString.
		/// </summary>
		public string Category
		{
			get
			{
				if (_resourceType == null)
				{
					return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix);
				}
				return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix, _resourceType);
			}
		}

		/// <summary>
		/// The value passed in by the base class is ignored. CategoryAttribute calls this on the
		/// first read of its Category and keeps the result, so later culture changes are not picked
		/// up through that path.
		/// </summary>
		protected override string GetLocalizedString(string value)
		{
			return Category;
		}

		public LocalizedCategoryAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		public LocalizedCategoryAttribute(string resourceName, Type resourceType)
		{
			_resourceType = resourceType;
			_resourceName = resourceName;
		}

		public LocalizedCategoryAttribute(string prefix, string resourceName)
		{
			_resourceName = resourceName;
			_prefix = prefix;
		}

		/// <summary>
		/// The only constructor that combines a prefix with a resource type; Category then uses the
		/// Type overload, which also falls back to the bare name.
		/// </summary>
		public LocalizedCategoryAttribute(string prefix, string resourceName, Type resourceType)
		{
			_resourceType = resourceType;
			_resourceName = resourceName;
			_prefix = prefix;
		}
	}
}
