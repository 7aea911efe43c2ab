/*
 * Network callback that forwards availability, unavailability and capability changes to optional
 * delegates. The first constructor sets only the availability delegates; the second passes the
 * Wi-Fi transport value to the base and sets only the capabilities delegate. Losing the network
 * always unbinds the process and unregisters this callback.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;

namespace MelneLin.Android.Callbacks;

public class WifiConnectCallback : ConnectivityManager.NetworkCallback
{
	private readonly Action<Network> _onAvailable;
	private readonly Action _onUnavailable;

	private readonly Action<Network, NetworkCapabilities> _onCapabilitiesChanged;

	public WifiConnectCallback(Action<Network> onAvailable, Action onUnavailable)
	{
		_onAvailable = onAvailable;
		_onUnavailable = onUnavailable;
	}

	public WifiConnectCallback(Action<Network, NetworkCapabilities> onCapabilitiesChanged) 
		: base((int)TransportType.Wifi)
	{
		_onCapabilitiesChanged = onCapabilitiesChanged;
	}

	public override void OnAvailable(Network network)
	{
		base.OnAvailable(network);
		
		_onAvailable?.Invoke(network);
	}

	public override void OnUnavailable()
	{
		base.OnUnavailable();
		
		_onUnavailable?.Invoke();
	}

	public override void OnCapabilitiesChanged(Network network, NetworkCapabilities networkCapabilities)
	{
		base.OnCapabilitiesChanged(network, networkCapabilities);
		
		_onCapabilitiesChanged?.Invoke(network, networkCapabilities);
	}

	public override void OnLost(Network network)
	{
		base.OnLost(network);

		// Unbinding from network to enable SSL with internet connection available.
		var connectManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService)!;
		// Clearing the process binding sends later traffic over the default network again, and
		// unregistering means this instance gets no further callbacks after a loss.
		connectManager.BindProcessToNetwork(null);
		connectManager.UnregisterNetworkCallback(this);
	}
}
