/*
 * Routes events through the EventManager singleton to multicast delegates held in EventWrapper
 * instances, keyed by event type or by a uint object id. SendEvent and ProcGamePlayEvent look up
 * the matching wrapper and invoke its subscribed delegates with the event object. Lookups by type
 * create a wrapper on first use, so sending a type nobody registered for only leaves an empty
 * wrapper behind.
 */
using System;
using System.Collections.Generic;
using Biped;

internal class EventWrapper
{
  public event OnEventDelegate OnEventEvent;
  public void OnEvent(object ev)
  {
    // With no subscribers the event is null, so nothing is called.
    if (OnEventEvent != null)
      OnEventEvent(ev);
  }
}
public class EventManager : SimpleSingleton<EventManager>
{
  Dictionary<EEvent, EventWrapper> mEventWrapperDictionary = new Dictionary<EEvent, EventWrapper>();
  public List<GamePlayEvent> eventList = new List<GamePlayEvent>();

  bool isProcing = false;
  Dictionary<uint, EventWrapper> gameObjectEventWarpper = new Dictionary<uint, EventWrapper>();

  public override void Init()
  {
    GamePlayEvent.Init();
  }

  public void BeginProc()
  {
    isProcing = true;
  }
  public void EndProc()
  {
    isProcing = false;
  }


  // register 
  public void RegisterEvent(EEvent eEvent, OnEventDelegate dele, bool unique = false)
  {
    EventWrapper ew = GetEventWrapper(eEvent);
    // Removing first keeps a unique delegate registered at most once; a delegate added twice
    // otherwise runs twice per event.
    if (unique)
      ew.OnEventEvent -= dele;
    ew.OnEventEvent += dele;
  }
  // remove
  public void RemoveEvent(EEvent eEvent, OnEventDelegate dele)
  {
    GetEventWrapper(eEvent).OnEventEvent -= dele;
  }
  #region Poster

  public void SendGamePlayEvent(GamePlayEvent ev)
  {
  }
  // normal event
  public void SendEvent(EEvent ev, System.Object data = null)
  {
    GetEventWrapper(ev).OnEvent(data);
  }
  // event structure
  public void SendEvent(EventBase ev)
  {
    // Event types below EModelStart are dropped without dispatch.
    if (ev.eventType >= EEvent.EModelStart)
      GetEventWrapper(ev.eventType).OnEvent(ev);
  }

  #endregion

  public void ProcGamePlayEvent(GamePlayEvent ev)
  {
    switch (ev.rang)
    {
      case EventRange.RangeWorld:
        GetEventWrapper(ev.eventType).OnEvent(ev);
        break;
      // Object and component ranges both go to the wrapper for sendID; nothing is sent when no
      // handler was registered for that id.
      case EventRange.RangeObject:
        if (gameObjectEventWarpper.TryGetValue(ev.sendID, out var objWarp))
          objWarp.OnEvent(ev);
        break;
      case EventRange.RangeCompoent:
        if (gameObjectEventWarpper.TryGetValue(ev.sendID, out var cWarp))
          cWarp.OnEvent(ev);
        break;
    }
  }

  EventWrapper GetEventWrapper(EEvent eEvent)
  {
    if (!mEventWrapperDictionary.TryGetValue(eEvent, out var wrap))
    {
      wrap = new EventWrapper();
      mEventWrapperDictionary.Add(eEvent, wrap);
    }

    return wrap;
  }

  public void RegisterObjectEvent(uint enId, OnEventDelegate de)
  {
    GetObjectWrapper(enId).OnEventEvent += de;
  }

  public void ClearObjectEvent(uint enId)
  {
    // Drops every handler registered for the id at once.
    gameObjectEventWarpper.Remove(enId);
  }

  EventWrapper GetObjectWrapper(uint senceId)
  {
    if (!gameObjectEventWarpper.TryGetValue(senceId, out var wrap))
    {
      wrap = new EventWrapper();
      gameObjectEventWarpper.Add(senceId, wrap);
    }

    return wrap;
  }
}
