/*
 * Keeps the process-wide chosen language code, which is either unset or one of the supported
 * codes; unset, whether null or empty, means the default language. Codes are trimmed and
 * lower-cased by clear before any comparison. parseArgs takes the first argument starting with
 * /language:, in any case, and hands the remainder to setLanguage. CLanguage wraps one code with
 * its culture's native name, and a default (empty) code's DisplayName reads the system language
 * that initialize sets.
 */
using System;

public class CCurrentLanguage
{
	public const string LANG_PARM	= @"/language:";

	private static string[] SUPPORTED_LANGUAGES	= new string[] { "en", "it" };
	private const string LANG_EN = @"en";
	private const string LANG_IT = @"it";

	private static string lang;

	public static string CurrentLanguage { get { return ( lang); } }
	public static string DefaultLanguage { get { return ( string.Empty); } }

	public static bool isDefaultLanguage( string languageCode) { return ( string.IsNullOrEmpty( languageCode)); }
	public static bool isDefaultLanguage() { return ( string.IsNullOrEmpty( lang)); }

	public static bool isLanguageSupported( string Language) {
		string l_lang;

		l_lang = clear( Language);
		foreach ( string s in SUPPORTED_LANGUAGES) {
			// The normalised code must match a list entry exactly.
			if ( string.Compare( l_lang, s) == 0) { return ( true); }
		}
		return ( false);
	}

	public static CLanguage[] DefaultAndSupportedLanguages { get { return ( createCLanguageArray( true)); } }
	public static CLanguage[] SupportedLanguages { get { return ( createCLanguageArray( false)); } }

	public static string[] SupportedLanguageCodes {
		get {
			string[] ret;

			// Returns a copy, so callers cannot alter the supported list.
			ret = new string[SUPPORTED_LANGUAGES.Length];
			Array.Copy( SUPPORTED_LANGUAGES, ret, SUPPORTED_LANGUAGES.Length);
			return ( ret);
		}
	}

	public static void parseArgs( string[] args) {
		foreach ( string s in args) {
			// Only the first matching argument counts; for example, /LANGUAGE: IT becomes "it"
			// after clear.
			if ( !s.StartsWith( LANG_PARM, StringComparison.OrdinalIgnoreCase)) { continue; }
			setLanguage( s.Substring( LANG_PARM.Length));
			break;
		}
	}

	public unsafe static void parseArgs( int argc, char** argv) {
		if ( argv == null) { return; }
		if ( argc <= 0) { return; }

		string[] l_args;

		l_args = new string[argc];
		for ( int i = 0; i < argc; i += 1) {
			// Each argv entry is read as a null-terminated char string.
			l_args[i] = new string( argv[i]);
		}
		parseArgs( l_args);
	}

	public static void setLanguage( string Language) {
		string l_lang;

		l_lang = clear( Language);
		// An unsupported code leaves the current language unchanged, so an empty code cannot reset
		// it to the default.
		if ( string.Compare( lang, l_lang) == 0) { return; }
		if ( isLanguageSupported( l_lang)) {
			lang = l_lang;
		}
	}

	internal static string clear( string Language) { return ( ( string.IsNullOrEmpty( Language) ? ( string.Empty) : ( Language.Trim().ToLower()))); }

	private static CLanguage[] createCLanguageArray( bool includeDefault) {
		CLanguage[] ret;
		int i, j;

		// With the default included, slot 0 holds the empty code and the supported codes follow
		// from slot 1, giving three entries: empty, en, it.
		ret = new CLanguage[SUPPORTED_LANGUAGES.Length + ( includeDefault ? ( 1) : ( 0))];
		j = 0;
		if ( includeDefault) {
			ret[0] = new CLanguage( string.Empty);
			j = 1;
		}
		for ( i = 0; i < SUPPORTED_LANGUAGES.Length; i += 1, j += 1) {
			ret[j] = new CLanguage( SUPPORTED_LANGUAGES[i]);
		}
		return ( ret);
	}
}

public partial class CLanguage
{
	private static CLanguage system;

	private string code;
	private string name;

	/// <summary>A language by its code; its name is the language's own, from its culture.</summary>
	public CLanguage( string languageCode) {
		code = CCurrentLanguage.clear( languageCode);
		// An empty code gives the invariant culture's native name.
		name = new System.Globalization.CultureInfo( code).NativeName;
	}

	public string LanguageCode { get { return ( code); } }
	public string LanguageName { get { return ( name); } }

	public string DisplayName {
		get {
			if ( CCurrentLanguage.isDefaultLanguage( code)) {
				// Relies on initialize having set the system language first.
				return ( string.Format( "(default: {0})", system.name));
			}
			return ( string.Format( "{0} ({1})", name, code));
		}
	}
	public override string ToString() {
		return ( DisplayName);
	}

	/// <summary>
	/// Matches either another CLanguage or a raw code string; the string is compared as given,
	/// without being normalised.
	/// </summary>
	public override bool Equals( object obj) {
		CLanguage l_c;
		string l_cod;

		if ( ( l_c = obj as CLanguage) != null) {
			return ( code.Equals( l_c.code));
		}
		if ( ( l_cod = obj as string) != null) {
			return ( string.Equals( code, l_cod));
		}
		return ( false);
	}

	internal static void initialize( string systemLanguageCode) { system = new CLanguage( systemLanguageCode); }
}
