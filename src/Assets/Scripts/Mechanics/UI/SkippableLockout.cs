/*
 * Reference-counts nested lockouts on one static instance, and Active reports whether any lockout
 * is held. Add and Subtract change the count, and watchers are notified when the count goes from 0
 * to 1 and when it returns to 0. While a lockout is held the object sits on the Default layer;
 * otherwise it is on IgnoreRaycast.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkippableLockout : MonoBehaviour
{
    public static float LastLockoutEndTime { get; private set; }
    private static SkippableLockout m_instance;
    private int m_count = 0;
    private static HashSet<ILockoutWatcher> m_watchers = new HashSet<ILockoutWatcher>();
    public static void Add()
    {
        m_instance.m_count++;

        Layer.SetLayerRecursive(m_instance.gameObject, Layer.Default);

        // Watchers are notified only on the 0-to-1 transition, so a second, overlapping Add
        // notifies no one.
        if (m_instance.m_count == 1)
        {
            foreach (ILockoutWatcher watcher in m_watchers)
            {
                watcher.OnLockoutEnable();
            }
        }
    }
    public static void Subtract()
    {
        if (m_instance == null) {
            return;
        }

        // Each Subtract must pair with an Add. For example, after two Adds and two Subtracts, the
        // lockout ends and LastLockoutEndTime is recorded only on the second Subtract.
        m_instance.m_count--;

        if (m_instance.m_count == 0)
        {
            Layer.SetLayerRecursive(m_instance.gameObject, Layer.IgnoreRaycast);
            LastLockoutEndTime = Time.time;
            foreach (ILockoutWatcher watcher in m_watchers)
            {
                watcher.OnLockoutDisable();
            }
        }

        if (m_instance.m_count < 0)
        {
            Debug.LogWarning("Skippable Lockout count dropped below 0");
        }
    }
	
	public static bool Active()
    {
        return m_instance.m_count > 0;
    }
	
	public static void RegisterWatcher( ILockoutWatcher watcher )
	{
		m_watchers.Add (watcher);
	}
	
	public static void DeregisterWatcher( ILockoutWatcher watcher )
	{
		m_watchers.Remove (watcher);
	}
	
    void Awake()
    {
        if (m_instance != null) {
            Debug.LogWarning("Multiple Skippable Lockouts trying to set up");
        }
        else
        {
            m_instance = this;
        }
    }
}
