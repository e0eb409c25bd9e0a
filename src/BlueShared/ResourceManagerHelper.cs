/*
 * Wraps a ResourceManager over the executing assembly's resources under one root name and returns
 * plain or formatted strings by key. A null or empty key returns an empty string without a lookup.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using BlueShared;

namespace BlueShared
{
	public class ResourceManagerHelper
	{
		private ResourceManager rm;

		public ResourceManagerHelper( string resourceRoot) {
			this.rm = new ResourceManager( resourceRoot, Assembly.GetExecutingAssembly());
		}

		public string GetString( string name) {
			if ( string.IsNullOrEmpty( name)) { return ( string.Empty); }
			return ( rm.GetString( name));
		}

		public string CountString( uint count, string baseName) {
			if ( string.IsNullOrEmpty( baseName)) { return ( string.Empty); }
			string suffix;

			// A count of 1 picks the key baseName_1, and any other count, including 0, picks
			// baseName_X. For example, 3 with Files reads Files_X and formats 3 into it as {0}.
			if ( count == 1) { suffix = @"_1"; } else { suffix = @"_X"; }
			return ( string.Format( GetString( baseName + suffix), count));
		}

		public string FormatMex( string Message, object[] Arguments) {
			if ( string.IsNullOrEmpty( Message)) { return ( string.Empty); }
			return ( string.Format( rm.GetString( Message), Arguments));
		}

		public string FormatMex( string Message) {
			if ( string.IsNullOrEmpty( Message)) { return ( string.Empty); }
			return ( rm.GetString( Message));
		}

    }
}
