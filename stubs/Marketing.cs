// Stands in for the analytics and in-app marketing services the scripts call: STAnalyticsEvent (the
// analytics events of EndArea, GameController, HintManager and the marketing controller), the Stores
// marketing messages (Stores.STMarketingMessageInterface, the listener SwrveInAppMessageListenerImpl
// overrides, and Stores.STMarketingMessage) and the Swrve SDK (SwrveComponent.Instance.SDK). No service
// is reached: what they are given is recorded in static lists tests can read, and printed with Debug.Log.
// - STAnalyticsEvent.Sent: every event sent, in order (Name, Parameters). A sent event also waits in
//   SwrveComponent.Instance.SDK.QueuedEvents until SendQueuedEvents moves the queue to DeliveredEvents.
// - A marketing message is shown by the host: new STMarketingMessage(name).Show(listener) calls the
//   listener's OnMessageShow, then OnMessageShowing once every frame while it is shown;
//   PressCustomButton(action) gives the listener OnCustomButtonResponse(action); Dismiss() ends it and
//   calls OnMessageDismiss. STMarketingMessage.Shown lists the messages shown, in order.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class STAnalyticsEvent
{
    /// <summary> Test-facing: every event sent, in order. </summary>
    public static readonly List<STAnalyticsEvent> Sent = new List<STAnalyticsEvent>();

    public string Name { get; private set; }

    /// <summary> The parameters added, by key; adding a key again replaces its value. </summary>
    public Dictionary<string, object> Parameters { get; private set; }

    public STAnalyticsEvent(string name)
    {
        Name = name;
        Parameters = new Dictionary<string, object>();
    }

    public void Add(string key, object value)
    {
        Parameters[key] = value;
    }

    public void Send()
    {
        Sent.Add(this);
        SwrveComponent.Instance.SDK.Queue(this);
        Debug.Log("STAnalyticsEvent sent: " + this);
    }

    public static void Send(string name)
    {
        new STAnalyticsEvent(name).Send();
    }

    public override string ToString()
    {
        StringBuilder text = new StringBuilder(Name);
        if (Parameters.Count > 0)
        {
            text.Append(" {");
            bool first = true;
            foreach (KeyValuePair<string, object> parameter in Parameters)
            {
                text.Append(first ? " " : ", ").Append(parameter.Key).Append(" = ").Append(parameter.Value);
                first = false;
            }
            text.Append(" }");
        }
        return text.ToString();
    }
}

public class SwrveComponent
{
    private static SwrveComponent instance;

    public static SwrveComponent Instance
    {
        get
        {
            if (instance == null)
                instance = new SwrveComponent();
            return instance;
        }
    }

    public SwrveSDK SDK { get; private set; }

    private SwrveComponent()
    {
        SDK = new SwrveSDK();
    }
}

public class SwrveSDK
{
    /// <summary> Test-facing: events sent and not yet delivered. </summary>
    public readonly List<STAnalyticsEvent> QueuedEvents = new List<STAnalyticsEvent>();

    /// <summary> Test-facing: events delivered by SendQueuedEvents, in order. </summary>
    public readonly List<STAnalyticsEvent> DeliveredEvents = new List<STAnalyticsEvent>();

    internal void Queue(STAnalyticsEvent analyticsEvent)
    {
        QueuedEvents.Add(analyticsEvent);
    }

    public void SendQueuedEvents()
    {
        Debug.Log("Swrve: sending " + QueuedEvents.Count + " queued event(s)");
        DeliveredEvents.AddRange(QueuedEvents);
        QueuedEvents.Clear();
    }
}

namespace Stores
{
    /// <summary> Told what happens to a marketing message. </summary>
    public abstract class STMarketingMessageInterface
    {
        public abstract void OnMessageShow(STMarketingMessage message);
        public abstract void OnMessageShowing(STMarketingMessage message);
        public abstract void OnMessageDismiss(STMarketingMessage message);
        public abstract void OnCustomButtonResponse(string message);
    }

    /// <summary> An in-app marketing message, shown by the host to a listener. </summary>
    public class STMarketingMessage
    {
        /// <summary> Test-facing: the messages shown, in order. </summary>
        public static readonly List<STMarketingMessage> Shown = new List<STMarketingMessage>();

        public string _name;

        public STMarketingMessageInterface Listener { get; private set; }
        public bool IsShowing { get; private set; }

        private GameObject view;

        public STMarketingMessage(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Host-facing: shows the message to the listener (OnMessageShow now, OnMessageShowing on every
        /// frame after) until it is dismissed.
        /// </summary>
        public void Show(STMarketingMessageInterface listener)
        {
            if (IsShowing)
                return;
            Listener = listener;
            IsShowing = true;
            Shown.Add(this);
            Debug.Log("STMarketingMessage shown: " + _name);

            view = new GameObject("Marketing message " + _name);
            Object.DontDestroyOnLoad(view);
            view.AddComponent<MarketingMessageView>().message = this;

            listener.OnMessageShow(this);
        }

        /// <summary> Host-facing: a custom button of the shown message pressed, with its action. </summary>
        public void PressCustomButton(string action)
        {
            if (!IsShowing)
                return;
            Debug.Log("STMarketingMessage " + _name + ": custom button " + action);
            Listener.OnCustomButtonResponse(action);
        }

        /// <summary> Ends the shown message and tells its listener. </summary>
        public void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            Debug.Log("STMarketingMessage dismissed: " + _name);
            if (view != null)
                Object.Destroy(view);
            view = null;
            Listener.OnMessageDismiss(this);
        }

        internal void Showing()
        {
            Listener.OnMessageShowing(this);
        }
    }

    /// <summary> The message on screen: tells the listener every frame while the message is shown. </summary>
    internal class MarketingMessageView : MonoBehaviour
    {
        internal STMarketingMessage message;

        void Update()
        {
            if (message != null && message.IsShowing)
                message.Showing();
        }
    }
}
