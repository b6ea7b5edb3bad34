/*
 * Extension methods that encode Hashtables and string dictionaries as JSON text, and decode JSON
 * text into an ArrayList or Hashtable, all through MiniJSON.
 */
using System.Collections.Generic;

namespace XUPorterJSON
{
	public static class MiniJsonExtensions
	{
		public static string toJson( this System.Collections.Hashtable obj )
		{
			return MiniJSON.jsonEncode( obj );
		}

		public static string toJson( this Dictionary<string,string> obj )
		{
			return MiniJSON.jsonEncode( obj );
		}

		public static System.Collections.ArrayList arrayListFromJson( this string json )
		{
			// The as cast gives null, not an exception, when the decoded value is not an
			// ArrayList.
			return MiniJSON.jsonDecode( json ) as System.Collections.ArrayList;
		}

		public static System.Collections.Hashtable hashtableFromJson( this string json )
		{
			return MiniJSON.jsonDecode( json ) as System.Collections.Hashtable;
		}
	}
}
