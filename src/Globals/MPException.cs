/*
 * Exception whose message the example program prints before exiting with 1.
 */
using System;

namespace QuaneRen.MP2003.Globals
{
	public class MPException : Exception
	{
		public MPException( string message ) :
			base( message )
		{
		}
	}
}
