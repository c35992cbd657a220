using System;
using System.Diagnostics;
using System.Web;

namespace Common.Util
{
	/// <summary>
	/// Trace Listener, der die Ausgaben in den ASP.NET-Trace und auf die Konsole des Servers schreibt
	/// </summary>
	public class WebTrace : TraceListener
	{
		public override void Write(string message)
		{
			HttpContext context = HttpContext.Current;
			if (context != null)
				context.Trace.Write(message);
			Console.Error.Write(message);
		}

		public override void WriteLine(string message)
		{
			Write(message + Environment.NewLine);
		}
	}
}
