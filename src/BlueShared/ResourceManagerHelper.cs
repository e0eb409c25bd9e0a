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
			GC.KeepAlive( this);
		}

		public string GetString( string name) {
			if ( string.IsNullOrEmpty( name)) { GC.KeepAlive( this); return ( string.Empty); }
			string ret = rm.GetString( name);
			GC.KeepAlive( this);
			return ( ret);
		}

		public string CountString( uint count, string baseName) {
			if ( string.IsNullOrEmpty( baseName)) { GC.KeepAlive( this); return ( string.Empty); }
			string suffix;
			string name;
			ValueType[] par;
			string ret;

			if ( count == 1) { suffix = @"_1"; } else { suffix = @"_X"; }
			name = baseName + suffix;
			par = new ValueType[] { count };
			ret = string.Format( GetString( name), par);
			GC.KeepAlive( this);
			return ( ret);
		}

		public string FormatMex( string Message, object[] Arguments) {
			if ( string.IsNullOrEmpty( Message)) { GC.KeepAlive( this); return ( string.Empty); }
			string ret = string.Format( rm.GetString( Message), Arguments);
			GC.KeepAlive( this);
			return ( ret);
		}

		public string FormatMex( string Message) {
			if ( string.IsNullOrEmpty( Message)) { GC.KeepAlive( this); return ( string.Empty); }
			string ret = rm.GetString( Message);
			GC.KeepAlive( this);
			return ( ret);
		}

    }
}
