/*
 * Forwards every received intent to the supplied action without filtering; the filter used at
 * registration decides which intents arrive.
 */
using System;
using Android.Content;

namespace MelneLin.Android.BroadcastReceivers;

public class DefaultBroadcastReceiver : BroadcastReceiver
{
	private readonly Action<Intent> _onReceive;

	public DefaultBroadcastReceiver(Action<Intent> onReceive) => _onReceive = onReceive;

	public override void OnReceive(Context context, Intent intent) => _onReceive?.Invoke(intent);
}
