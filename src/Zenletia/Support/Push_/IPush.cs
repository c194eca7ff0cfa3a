/*
 * Push registration contract: registering reports a bool to onEnd, while unregistering reports
 * nothing.
 */
using System;

namespace Zenletia.Support.Push_
{
	internal interface IPush
	{
		void Initialize();

		void RegisterPush(Action<bool> onEnd);

		void UnregisterPush(Action onEnd);
	}
}
