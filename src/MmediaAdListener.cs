/*
 * Logs ad events from MmediaAdAgent while subscribed. Enable attaches one handler to each banner,
 * interstitial, prestitial, shown and hidden event, and Disable detaches the same set;
 * OGMmediaAd.EnableLogging calls one or the other. Each handler only writes a Debug.Log line
 * naming its callback, and the three failure handlers also include the error text they receive.
 * Subscription is the real on/off switch, because the enableLogging flag is never changed.
 */
using UnityEngine;

public class MmediaAdListener : Singleton<MmediaAdListener>
{
	/// <summary>
	/// Starts as true and is never reassigned in this class, so every subscribed handler logs.
	/// </summary>
	private bool enableLogging = true;
	
	/// <summary>
	/// Calling Enable twice adds each handler a second time, because C# events keep duplicate
	/// subscriptions. Every callback would then log twice until Disable has been called as many
	/// times.
	/// </summary>
	public void Enable()
	{ 
		MmediaAdAgent.OnReceiveAd                       += OnReceiveAd;
		MmediaAdAgent.OnFailedToReceiveAd               += OnFailedToReceiveAd;
		MmediaAdAgent.OnPresentScreen                   += OnPresentScreen;
		MmediaAdAgent.OnDismissScreen                   += OnDismissScreen;
		MmediaAdAgent.OnLeaveApplication                += OnLeaveApplication;
		
		// OGMmediaAd also subscribes its own handlers to two of these interstitial events, so it
		// can reload the next interstitial.
		MmediaAdAgent.OnReceiveAdInterstitial           += OnReceiveAdInterstitial;
		MmediaAdAgent.OnFailedToReceiveAdInterstitial   += OnFailedToReceiveAdInterstitial;
		MmediaAdAgent.OnPresentScreenInterstitial       += OnPresentScreenInterstitial;
		MmediaAdAgent.OnDismissScreenInterstitial       += OnDismissScreenInterstitial;
		MmediaAdAgent.OnLeaveApplicationInterstitial    += OnLeaveApplicationInterstitial;

		// Prestitial events follow the same receive, fail, present, dismiss and leave pattern as
		// the banner and interstitial groups.
		MmediaAdAgent.OnReceiveAdPrestitial             += OnReceiveAdPrestitial;
		MmediaAdAgent.OnFailedToReceiveAdPrestitial     += OnFailedToReceiveAdPrestitial;
		MmediaAdAgent.OnPresentScreenPrestitial         += OnPresentScreenPrestitial;
		MmediaAdAgent.OnDismissScreenPrestitial         += OnDismissScreenPrestitial;
		MmediaAdAgent.OnLeaveApplicationPrestitial      += OnLeaveApplicationPrestitial;
		
		MmediaAdAgent.OnAdShown                         += OnAdShown;
		MmediaAdAgent.OnAdHidden                        += OnAdHidden;
	}
	
	/// <summary>
	/// Removing a handler that was never added does nothing for C# events, so calling Disable
	/// before Enable is harmless. Each call removes one subscription per handler.
	/// </summary>
	public void Disable()
	{ 
		MmediaAdAgent.OnReceiveAd                       -= OnReceiveAd;
		MmediaAdAgent.OnFailedToReceiveAd               -= OnFailedToReceiveAd;
		MmediaAdAgent.OnPresentScreen                   -= OnPresentScreen;
		MmediaAdAgent.OnDismissScreen                   -= OnDismissScreen;
		MmediaAdAgent.OnLeaveApplication                -= OnLeaveApplication;
		
		MmediaAdAgent.OnReceiveAdInterstitial           -= OnReceiveAdInterstitial;
		MmediaAdAgent.OnFailedToReceiveAdInterstitial   -= OnFailedToReceiveAdInterstitial;
		MmediaAdAgent.OnPresentScreenInterstitial       -= OnPresentScreenInterstitial;
		MmediaAdAgent.OnDismissScreenInterstitial       -= OnDismissScreenInterstitial;
		MmediaAdAgent.OnLeaveApplicationInterstitial    -= OnLeaveApplicationInterstitial;

		MmediaAdAgent.OnReceiveAdPrestitial             -= OnReceiveAdPrestitial;
		MmediaAdAgent.OnFailedToReceiveAdPrestitial     -= OnFailedToReceiveAdPrestitial;
		MmediaAdAgent.OnPresentScreenPrestitial         -= OnPresentScreenPrestitial;
		MmediaAdAgent.OnDismissScreenPrestitial         -= OnDismissScreenPrestitial;
		MmediaAdAgent.OnLeaveApplicationPrestitial      -= OnLeaveApplicationPrestitial;
		
		MmediaAdAgent.OnAdShown                         -= OnAdShown;
		MmediaAdAgent.OnAdHidden                        -= OnAdHidden;
	}
	
	void Awake()
	{
	}

	//Banner events
	void OnReceiveAd()
	{
		if(enableLogging)
		{
				// GetType().ToString() gives the runtime class name, so every line starts with the
				// listener's type name and can be filtered by it.
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnReceiveAd() callback Received.");
		}
	}

	//Failed
	void OnFailedToReceiveAd(string err)
	{
		if(enableLogging)
		{
				// Blank lines and hash marks frame the server's error text so it stands out in the
				// device log. A null err prints as empty, because string concatenation treats null
				// as empty.
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnFailedToReceiveAd() callback Received.\n\n######### !!! Error returned from mmedia server: [ " + err + " ] !!! #########\n\n");
		}
	}

	void OnPresentScreen()
	{
		if(enableLogging)
		{
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnPresentScreen() callback Received.");
		}
	}

	//Called when the user is about to return to the application after tapping on an ad
	void OnDismissScreen()
	{
		if(enableLogging)
		{
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnDismissScreen() callback Received.");
		}
	}
	
	//Called when the user is about to leave the app by tapping on an ad
	void OnLeaveApplication()
	{
		if(enableLogging)
		{
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnLeaveApplication() callback Received.");
		}
	}
	
	//Interstitial events
	void OnReceiveAdInterstitial()
	{
		if(enableLogging)
		{
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnReceiveAdInterstitial() callback Received.");
		}
	}

	void OnFailedToReceiveAdInterstitial(string err)
	{
		if(enableLogging)
		{
				// Uses the same framing as the banner failure. OGMmediaAd also handles this event
				// and decides from the message text whether to retry the load.
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnFailedToReceiveAdInterstitial() callback Received.\n\n######### !!! Error returned from mmedia server: [ " + err + " ] !!! #########\n\n");
		}
	}

	void OnPresentScreenInterstitial()
	{
		if(enableLogging)
		{
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnPresentScreenInterstitial() callback Received.");
		}
	}

	void OnDismissScreenInterstitial()
	{
		if(enableLogging)
		{
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnDismissScreenInterstitial() callback Received.");
		}
	}
	
	void OnLeaveApplicationInterstitial()
	{
		if(enableLogging)
		{
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnLeaveApplicationInterstitial() callback Received.");
		}
	}

	//Prestitial Events
	void OnReceiveAdPrestitial()
	{
		if(enableLogging)
		{
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnReceiveAdPrestitial() callback Received.");
		}
	}
	
	void OnFailedToReceiveAdPrestitial(string err)
	{
		if(enableLogging)
		{
				// The wording differs slightly from the other two failure logs, which matters if
				// log output is searched by text.
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnFailedToReceiveAdPrestitial() callback Received. Error:\n\n######### !!! Error from mmedia server: [ " + err + " ] !!! #########\n\n");
		}
	}

	void OnPresentScreenPrestitial()
	{
		if(enableLogging)
		{
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnPresentScreenPrestitial() callback Received.");
		}
	}

	void OnDismissScreenPrestitial()
	{
		if(enableLogging)
		{
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnDismissScreenPrestitial() callback Received.");
		}
	}
	
	void OnLeaveApplicationPrestitial()
	{
		if(enableLogging)
		{
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnLeaveApplicationPrestitial() callback Received.");
		}
	}

	void OnAdShown()
	{
		if(enableLogging)
		{
				// The message names no banner or interstitial, so the log line alone does not tell
				// which ad was shown.
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnAdShown() callback Received.");
		}
	}
	
	void OnAdHidden()
	{
		if(enableLogging)
		{
				Debug.Log(GetType().ToString() + " <<<<<<<<-- OnAdHidden() callback Received.");
		}
	}
}
