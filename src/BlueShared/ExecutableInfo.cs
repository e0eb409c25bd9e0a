/*
 * Reads the executing assembly's title, product, configuration and description attributes and its
 * version once, in the static constructor, and stores them in public static fields. Each text
 * defaults to an empty string and the version to 0.0 when the assembly or an attribute is absent.
 * The three properties combine these fields into display strings.
 */
using System;
using System.Reflection;

namespace BlueShared
{
	public sealed class ExecutableInfo
	{
		public static string FullName;
		public static string TinyName;
		public static string Compile;
		public static string Comment;
		public static Version Version;

		/// <summary>
		/// Runs once, before the first use of any member, so the fields are filled before the
		/// properties below read them.
		/// </summary>
		static ExecutableInfo() {
			Assembly myself;
			string full_name;
			string tiny_name;
			string compile;
			string comment;
			Version version;

			full_name = tiny_name = compile = comment = string.Empty;
			version = new Version();
			myself = Assembly.GetExecutingAssembly();
			if ( myself != null) {
				object[] title;

				if ( ( title = myself.GetCustomAttributes( typeof( AssemblyTitleAttribute), false)) != null) {
					// Only the first attribute found is used; an empty array leaves the
					// empty-string default.
					if ( title.Length > 0) { full_name = ( (AssemblyTitleAttribute)title[0]).Title; }
				}

				object[] product;

				if ( ( product = myself.GetCustomAttributes( typeof( AssemblyProductAttribute), false)) != null) {
					if ( product.Length > 0) { tiny_name = ( (AssemblyProductAttribute)product[0]).Product; }
				}

				object[] configuration;

				if ( ( configuration = myself.GetCustomAttributes( typeof( AssemblyConfigurationAttribute), false)) != null) {
					if ( configuration.Length > 0) { compile = ( (AssemblyConfigurationAttribute)configuration[0]).Configuration; }
				}

				object[] description;

				if ( ( description = myself.GetCustomAttributes( typeof( AssemblyDescriptionAttribute), false)) != null) {
					if ( description.Length > 0) { comment = ( (AssemblyDescriptionAttribute)description[0]).Description; }
				}

				version = myself.GetName().Version;
			}

			// The fields are assigned from the locals only after all lookups, so each holds either
			// the value read or its default.
			TinyName = tiny_name;
			FullName = full_name;
			Compile = compile;
			Comment = comment;
			Version = version;
		}

		public static string NameVersion { get { return ( string.Format( "{0} v{1}", FullName, Version)); } }
		public static string DebugName { get { return ( string.Format( "{0} v{1} ({2})", FullName, Version, Compile)); } }
		public static string DebugVersion { get { return ( string.Format( "v{0} ({1})", Version, Compile)); } }
	}
}
