using System;

namespace Adman
{
	/// <summary>
	/// Fixed set of HTTP method values. ToString returns the lowercase id, which Loader compares
	/// with the string "post".
	/// </summary>
	public class RequestMethod
	{
		public static readonly RequestMethod GET = new RequestMethod("get");
		public static readonly RequestMethod POST = new RequestMethod("post");

		private readonly String id;

		private RequestMethod(String id)
		{
			this.id = id;
		}

		public override String ToString()
		{
			return id;
		}
	}
}
