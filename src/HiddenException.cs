/*
 * An Exception type that carries only a message.
 */
using System;
namespace PeldeLia {
	public class HiddenException:Exception {
		public HiddenException(string NewMessage):base(NewMessage) {}
	}
}
