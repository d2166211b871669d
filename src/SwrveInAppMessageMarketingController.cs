using UnityEngine;
using System;


#if UNITY_IOS
public class SwrveInAppMessageMarketingController : MonoBehaviour
{
    public GameObject _parentGatePrefab;

    
    DateTime _lastTriggerDateTime;
	
	private string _triggerText = "InAppMessageMarketingTrigger";
    private string _savedTriggerTimePlayerPrefLabel = "LastSwrveMessageTriggerTime";

    private float _minSecondsSinceStartupBeforeTrigger = 120f;
    private float _minHoursBetweenTriggers = 48f;
    private static SwrveInAppMessageMarketingController _instance = null;


	// returns the instance
	public static SwrveInAppMessageMarketingController Instance { get { return _instance; } }

    void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(gameObject);


        string timeText = PlayerPrefs.GetString(_savedTriggerTimePlayerPrefLabel, string.Empty);
        bool result = DateTime.TryParse(timeText, out _lastTriggerDateTime);
        if (!result){
            _lastTriggerDateTime = new DateTime();
        }

    }

    void Start()
    {
        SwrveInAppMessageListenerImpl.Init();
    }
    
    void Update()
    {
        //Don't trigger them right away, wait 120 secs
        if (Time.realtimeSinceStartup < _minSecondsSinceStartupBeforeTrigger){
            return;
        }
        
        //Don't trigger them too often
        TimeSpan timeDifference = DateTime.Now.Subtract(_lastTriggerDateTime);
        if (timeDifference.TotalHours >= _minHoursBetweenTriggers){
            SendTrigger();
        }
    }

    void SendTrigger(){
        STAnalyticsEvent.Send(_triggerText);
        SwrveComponent.Instance.SDK.SendQueuedEvents();
        _lastTriggerDateTime = DateTime.Now;
        PlayerPrefs.SetString(_savedTriggerTimePlayerPrefLabel, _lastTriggerDateTime.ToString());
    }
    
    
    DateTime GetLatestTriggeringDateTime(){
        TimeSpan timeSpan = TimeSpan.FromHours(_minHoursBetweenTriggers);
        return DateTime.Now.Subtract(timeSpan);
    }

    public void ShowParentGate(string url)
    {
        // we need a parent gate prefab in the scene in order to open the url 
        if (_parentGatePrefab == null)
        {
            Debug.LogError("parent gate prefab is null");
            return;
        }

        GameObject go = Instantiate(_parentGatePrefab);
        
        go.BroadcastMessage("SetProductUrlFromSwrveMessage", url);
    }
}

#else

public class SwrveInAppMessageMarketingController : MonoBehaviour
{
}

#endif
