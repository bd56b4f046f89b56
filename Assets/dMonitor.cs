/*
 * Keeps a static map from string keys to observer lists. Subscribe adds an observer at most once
 * per key, UnSubscribe removes it from every key, and Notify calls OnAlert on each observer of a
 * key in subscription order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class dMonitor
{
    private static Dictionary<string, List<dObserver>> _monitor = null;
    
    public static void Subscribe(string key, dObserver observer)
    {
        if (_monitor == null)
            _monitor = new Dictionary<string, List<dObserver>>();
        
        List<dObserver> observers = null;
        
        if (false == _monitor.ContainsKey(key))
        {
            observers = new List<dObserver>();
            _monitor.Add(key, observers);
        }
        else
        {
            observers = _monitor[key];
        }
        
        if (observers.Contains(observer))
            return;
        
        observers.Add(observer);
    }
    
    public static void UnSubscribe(dObserver observer)
    {
        if (_monitor == null)
            return;
        
        foreach (KeyValuePair<string, List<dObserver>> pv in _monitor)
        {
            pv.Value.Remove(observer);
        }
    }

    public static void Notify(string key)
    {
        if (_monitor == null || false == _monitor.ContainsKey(key))
            return;
        
        // An OnAlert that subscribes or unsubscribes under this same key changes the list while it
        // is being enumerated, and List then throws InvalidOperationException.
        foreach (dObserver observer in _monitor[key])
        {
            observer.OnAlert();
        }
    }
}
