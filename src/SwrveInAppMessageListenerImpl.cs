using System;
using System.Collections.Generic;
using UnityEngine;
using Stores;
/// <summary>
/// A listener that pauses the game while an in-app marketing message is shown and resumes it when the message is dismissed
/// </summary>
public class SwrveInAppMessageListenerImpl : STMarketingMessageInterface
{
	private GameObject _mainCameraObject;
	
	private STMarketingMessage _currentMarketingMessage;
	
	private float _messageShownTime = 0;
	
	private float _lastFrameTime = 0;
	
	private float _maxMessageTime = 10f;
	
	public SwrveInAppMessageListenerImpl ()
	{
		
	}
	
	private static SwrveInAppMessageListenerImpl _instance = null;
	
	public static SwrveInAppMessageListenerImpl Instance {
		get {
			if(_instance == null) {
				_instance = new SwrveInAppMessageListenerImpl();
			}
			
			return _instance;
		}
		
	}
	
	public static void Init() {
		// Replaces any existing instance, discarding its timer state.
		_instance = new SwrveInAppMessageListenerImpl();
	}
	
	public override void OnMessageShow(STMarketingMessage message) {
		Debug.Log("SwrveInAppMessageListenerImpl: Showing Swrve message - " + message._name);
		_messageShownTime = 0;
		
		_lastFrameTime = Time.realtimeSinceStartup;
		
		Time.timeScale = 0;
		
		// Looked up once per shown message, and only that object gets input re-enabled on
		// dismissal. With no tagged camera, input is left untouched.
		_mainCameraObject = GameObject.FindGameObjectWithTag("MainCamera");
		
		if(_mainCameraObject)
		{
			_mainCameraObject.SendMessage("enableInput", false);
		}
		
		_currentMarketingMessage = message;
	}

	/// <summary>
	/// Update to check if the message has been on screen for more than n seconds
	/// If it has, then dismiss it because it isnt being used
	/// </summary>
	public override void OnMessageShowing(STMarketingMessage message) {
		float currentFrameTime = Time.realtimeSinceStartup;
		// Time.timeScale is 0 while the message shows, so elapsed time comes from the real clock
		// between calls. For example, calls at 5.0s and 5.2s add 0.2s.
		float deltaTime = currentFrameTime - _lastFrameTime;
		_lastFrameTime = currentFrameTime;
		_messageShownTime += deltaTime;
		Debug.Log("deltaTime: " + deltaTime + ", messageShownTime: " + _messageShownTime);
		
		if(_messageShownTime > _maxMessageTime) {
			// Dismiss the message - it has been shown for too long
			message.Dismiss();
			Debug.Log("SwrveInAppMessageListenerImpl: Timed dismissal of Swrve message after the max " + _maxMessageTime + " seconds");
		}
	}
	
	public override void OnMessageDismiss(STMarketingMessage message) {
		Debug.Log("SwrveInAppMessageListenerImpl: Dismissing Swrve message after " + _messageShownTime + " seconds");
		Time.timeScale = 1;
		
		if(_mainCameraObject)
		{
			_mainCameraObject.SendMessage("enableInput", true);
		}
		
		_currentMarketingMessage = null;
	}
	
	public override void OnCustomButtonResponse(string message) {
		
		Debug.Log("SwrveInAppMessageListenerImpl: Got Custom DeepLink - " + message);

		if(!message.StartsWith("AppStore_"))
		{
			return;
		}
		
		// Strips the 9-character "AppStore_" prefix, so "AppStore_X" gives "X".
		string appStoreName = message.Remove(0, 9);

		// The parent gate is opened before the message is dismissed.
		SwrveInAppMessageMarketingController.Instance.ShowParentGate(appStoreName);
		
		_currentMarketingMessage.Dismiss();
	}
}
