using Galviren.Models.Properties;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;

namespace Galviren.Models
{
	public class LocalResourceManager
	{
		private static ResourceManager localResource => ModelsResources.ResourceManager;

		/// <summary>
		/// Get Localizes string or null
		/// </summary>
		/// <param name="resourceName"></param>
		/// <param name="resourceType"></param>
		/// <returns></returns>
		public static string? GetStringOrNull(string resourceName, Type resourceType)
		{
			// Finds the static ResourceManager property of a generated resource class, public or
			// not; a type without one throws here.
			var rm = resourceType.GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic).
				GetValue(null, null) as ResourceManager;
			return GetStringOrNull(resourceName, rm);
		}

		/// <summary>
		/// Get Localizes string or null
		/// </summary>
		/// <param name="resourceName"></param>
		/// <param name="resourceManager"></param>
		/// <returns></returns>
		public static string? GetStringOrNull(string resourceName, ResourceManager? resourceManager)
		{
			// With no manager the name is returned in double brackets, never null, so missing
			// wiring is visible on screen.
			if (resourceManager == null)
				return $"[[{resourceName}]]";

			// Looks up in the current thread's UI culture; an unknown name gives null.
			var value = resourceManager.GetString(resourceName, Thread.CurrentThread.CurrentUICulture);
			return value;
		}

		/// <summary>
		/// Get Localizes string or string.Empty
		/// </summary>
		/// <param name="resourceName"></param>
		/// <param name="resourceType"></param>
		/// <returns></returns>
		public static string GetStringOrEmpty(string resourceName, Type resourceType)
		{
			return GetStringOrNull(resourceName, resourceType) ?? string.Empty;
		}

		/// <summary>
		/// Get prefixed Localizes string or resource name
		/// </summary>
		/// <param name="resourceName"></param>
		/// <param name="prefix"></param>
		/// <param name="resourceType"></param>
		/// <returns></returns>
		public static string GetStringOrEmpty(string resourceName, string prefix, Type resourceType)
		{
			var value = GetStringOrNull(resourceName, resourceType);
			// Falls back to the bare resource name without the prefix; the prefix is only added to
			// a found value.
			return value != null ? prefix + value : resourceName;
		}

		/// <summary>
		/// Get Localizes string or string.Empty
		/// </summary>
		/// <param name="resourceName"></param>
		/// <param name="resourceManager">Get Local Resource Manager if null</param>
		/// <returns></returns>
		public static string GetStringOrEmpty(string resourceName, ResourceManager? resourceManager = null)
		{
			// A null manager means this assembly's own resources.
			return GetStringOrNull(resourceName, resourceManager ?? localResource) ?? string.Empty;
		}

		/// <summary>
		/// Get prefixed Localizes string or resource name
		/// </summary>
		/// <param name="resourceName"></param>
		/// <param name="prefix"></param>
		/// <param name="resourceManager">Get Local Resource Manager if null</param>
		/// <returns></returns>
		public static string GetStringOrEmpty(string resourceName, string prefix, ResourceManager? resourceManager = null)
		{
			var	value = GetStringOrNull(resourceName, resourceManager ?? localResource);
			return value != null ? prefix + value : resourceName;
		}

		/// <summary>
		/// Get description enum value
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string GetEnumDescription(Enum value)
		{
			// Values that are not named members, such as combined flags, fall back to ToString.
			var enumType = value.GetType();
			var name = Enum.GetName(enumType, value);
			if (name == null)
			{
				return value.ToString();
			}
			var field = enumType.GetField(name);
			// SingleOrDefault throws if a member has more than one LocalizedDescription attribute.
			var descriptionAttribute = field?.GetCustomAttributes(false).OfType<LocalizedDescriptionAttribute>().SingleOrDefault();
			// Without the attribute the member name is shown.
			return descriptionAttribute?.Description ?? name;
		}
	}

	/// <summary>
	/// Localized handle Display name for member
	/// </summary>
	class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
		private readonly string _resourceName;
		private readonly Type? _resourceType;
		private readonly string _prefix = string.Empty;

		public LocalizedDisplayNameAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		public LocalizedDisplayNameAttribute(string resourceName, Type resourceType)
		{
			_resourceType = resourceType;
			_resourceName = resourceName;
		}

		public LocalizedDisplayNameAttribute(string prefix, string resourceName)
		{
			_resourceName = resourceName;
			_prefix = prefix;
		}

		public override string DisplayName
		{
			get
			{
				// The one-string overload of GetStringOrEmpty is chosen here, so a missing
				// resource gives an empty string and _prefix is passed as the ResourceManager
				// argument.
				if (_resourceType == null)
					return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix);
				else
					return LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
			}
		}
	}

	/// <summary>
	/// Localized handle Description for member
	/// </summary>
	class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		private readonly string _resourceName;
		private readonly Type? _resourceType;

		public LocalizedDescriptionAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		public LocalizedDescriptionAttribute(string resourceName, Type resourceType)
		{
			_resourceType = resourceType;
			_resourceName = resourceName;
		}

		public override string Description
		{
			get
			{
				if (_resourceType == null)
					return LocalResourceManager.GetStringOrEmpty(_resourceName);
				else
					return LocalResourceManager.GetStringOrEmpty(_resourceName, _resourceType);
			}
		}
	}

	/// <summary>
	/// Localized handle Category name for member
	/// </summary>
	class LocalizedCategoryAttribute : CategoryAttribute
	{
		private readonly string _resourceName;
		private readonly Type? _resourceType;
		private readonly string _prefix = string.Empty;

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

		public LocalizedCategoryAttribute(string prefix, string resourceName, Type resourceType)
		{
			_resourceType = resourceType;
			_resourceName = resourceName;
			_prefix = prefix;
		}

		protected override string GetLocalizedString(string value) => Category;

		/// <summary>
		/// Hides the base Category with new; code that reads through CategoryAttribute gets the
		/// same lookup through GetLocalizedString.
		/// </summary>
		public new string Category
		{
			get
			{
				// With no resource type the prefix is added only to a found value; otherwise the
				// resource name is returned.
				if (_resourceType == null)
					return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix);
				else
					return LocalResourceManager.GetStringOrEmpty(_resourceName, _prefix, _resourceType);
			}
		}
	}
}
