/*
 * Listens for Wi-Fi network-state broadcasts and reports the current WifiInfo to a callback,
 * passing null when the network is not fully connected or the intent carries no WifiInfo.
 */
using System;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;

namespace MelneLin.Android.BroadcastReceivers;

public class ConnectedWifiInfoBroadcastReceiver : BroadcastReceiver
{
	private readonly Action<WifiInfo> _onConnect;

	public ConnectedWifiInfoBroadcastReceiver(Action<WifiInfo> onConnect) => _onConnect = onConnect;

	public override void OnReceive(Context context, Intent intent)
	{
		if (intent.Action != WifiManager.NetworkStateChangedAction)
		{
			return;
		}

		// Intents without a NetworkInfo extra are dropped, so the callback does not run for them.
		if (intent.GetParcelableExtra(WifiManager.ExtraNetworkInfo) is not NetworkInfo networkInfo)
		{
			return;
		}
		
		WifiInfo result = null;
			
		if (networkInfo.GetDetailedState() == NetworkInfo.DetailedState.Connected
			&& intent.GetParcelableExtra(WifiManager.ExtraWifiInfo) is WifiInfo wifiInfo)
		{
			result = wifiInfo;
		}
		
		_onConnect?.Invoke(result);
	}
}
