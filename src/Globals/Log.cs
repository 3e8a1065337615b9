/*
 * Log messages go to Console, so redirecting Console.Out captures them.
 */
using System;

namespace QuaneRen.Globals
{
	public static class Log
	{
		public static void Write( string message )
		{
			Console.WriteLine( message );
		}
	}
}
