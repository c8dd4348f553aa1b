/*
 * Loads GameObject prefabs from Resources by path and keeps one instantiated copy of each path
 * under a hidden CacheContainer. Reusable instances are pooled by name in per-name inactive
 * containers. With isReusable set, Load tries the pool first, then the cache, then Resources.
 * Non-reusable calls get the cached copy itself; reusable calls get a fresh clone whose name is
 * set to the path. PutReusableInPool keys on that name, so a clone put back is found by the next
 * Load of the same path. Start must run before any other call because it sets Instance and builds
 * the tables and container. The m_ GameObject and Transform fields are scratch slots that each
 * call overwrites.
 */
using System;
using UnityEngine;
using System.Collections;

public class ResourceLoader : MonoBehaviour, IStorageProvider<GameObject>
{
	/// <summary>
	/// Assigned in Start, so it stays null until the first Start runs, and a later instance's Start
	/// replaces it.
	/// </summary>
	public static ResourceLoader Instance { get; private set; }

	private Hashtable m_objectsCache;
	private Hashtable m_objectsGroupsPool;

	private GameObject m_cacheContainer;

	private GameObject m_result;
	private Transform m_pool;
	private GameObject m_poolContainer;
	private GameObject m_cachedObject;
	private GameObject m_loadedObject;
	private GameObject m_objectForCaching;
	private GameObject m_reusableObject;

	public void Start()
	{
		Instance = this;
		m_objectsCache = new Hashtable();
		m_objectsGroupsPool = new Hashtable();

		if (m_cacheContainer != null)
		{
			Destroy(m_cacheContainer);
		}

		m_cacheContainer = new GameObject("CacheContainer");
		// Making the container inactive keeps every cached copy parented under it inactive in the
		// scene.
		m_cacheContainer.SetActive(false);
		m_cacheContainer.transform.SetParent(transform);
	}

	public void OnDestroy()
	{
		Destroy(m_cacheContainer);
		m_objectsCache = null;

		if (m_objectsGroupsPool == null)
		{
			return;
		}

		foreach (DictionaryEntry pool in m_objectsGroupsPool)
		{
			Destroy(((Transform)pool.Value).gameObject);
		}

		m_objectsGroupsPool = null;
	}

	public GameObject GetReusableFromPool(string cacheName)
	{
		if (string.IsNullOrEmpty(cacheName))
		{
			throw new Exception("Cache name is null or empty");
		}

		if (m_objectsGroupsPool == null)
		{
			throw new Exception("Objects groups pool is null");
		}

		m_result = null;

		if (m_objectsGroupsPool.ContainsKey(cacheName))
		{
			m_pool = m_objectsGroupsPool[cacheName] as Transform;

			if (m_pool == null)
			{
				throw new Exception("Selected pool group is null");
			}

			if (m_pool.childCount > 0)
			{
				// Takes the first pooled child and detaches it to the scene root, which removes it
				// from the inactive container.
				m_result = m_pool.GetChild(0).gameObject;
				m_result.transform.SetParent(null);
			}
		}

		return m_result;
	}

	public void PutReusableInPool(GameObject reusable)
	{
		if (reusable == null)
		{
			throw new Exception("Reusable is null");
		}

		if (m_objectsGroupsPool == null)
		{
			throw new Exception("Objects groups pool is null");
		}

		// The object's name is the pool key. For example, a clone from Load("Enemies/Bat", true)
		// is named "Enemies/Bat", so putting it here creates or reuses the "Enemies/Bat" group,
		// and the next reusable Load of that path takes it back out.
		if (!m_objectsGroupsPool.ContainsKey(reusable.name))
		{
			m_poolContainer = new GameObject(string.Format("PoolContainer-{0}", reusable.name));
			m_poolContainer.SetActive(false);
			m_poolContainer.transform.SetParent(transform);

			m_objectsGroupsPool.Add(reusable.name, m_poolContainer.transform);
			reusable.transform.SetParent(m_poolContainer.transform);
		}
		else
		{
			m_pool = m_objectsGroupsPool[reusable.name] as Transform;

			if (m_pool == null)
			{
				throw new Exception("Selected pool is null");
			}

			reusable.transform.SetParent(m_pool);
		}
	}

	/// <summary>
	/// Destroys the whole group container and all objects in it; throws if the name never had a
	/// group.
	/// </summary>
	public void RemoveReusableGroupFromPool(string cacheName)
	{
		if (string.IsNullOrEmpty(cacheName))
		{
			throw new Exception("Cache name is null or empty");
		}

		if (m_objectsGroupsPool == null)
		{
			throw new Exception("Objects groups pool is null");
		}

		if (!m_objectsGroupsPool.ContainsKey(cacheName))
		{
			throw new Exception("Object groups pool does not contain selected cache name");
		}

		m_pool = m_objectsGroupsPool[cacheName] as Transform;

		if (m_pool == null)
		{
			throw new Exception("Selected pool is null");
		}

		Destroy(m_pool.gameObject);

		m_objectsGroupsPool.Remove(cacheName);
	}

	public void CleanStorage()
	{
		if (m_objectsGroupsPool == null)
		{
			throw new Exception("Objects groups pool is null");
		}

		foreach (DictionaryEntry pool in m_objectsGroupsPool)
		{
			m_pool = pool.Value as Transform;

			// Enumerating a Transform yields its direct children, which are the pooled objects.
			foreach (Transform reusable in m_pool)
			{
				Destroy(reusable.gameObject);
			}
			Destroy(m_pool.gameObject);
		}

		// The cache null check comes after this point, so if it throws, the pools are already
		// emptied and replaced.
		m_objectsGroupsPool = new Hashtable();

		if (m_objectsCache == null)
		{
			throw new Exception("Objects cache is null");
		}

		foreach (DictionaryEntry cache in m_objectsCache)
		{
			Destroy((GameObject)cache.Value);
		}

		m_objectsCache = new Hashtable();
	}

	public GameObject Load(string path, bool isReusable = false)
	{
		if (string.IsNullOrEmpty(path))
		{
			throw new Exception("Path is null or empty");
		}

		if (m_cacheContainer == null)
		{
			throw new Exception("Objects cache container is null");
		}

		if (m_objectsCache == null)
		{
			throw new Exception("Objects cache is null");
		}

		if (isReusable)
		{
			m_result = GetReusableFromPool(path);

			if (m_result != null)
			{
				return m_result;
			}
		}
		
		if (m_objectsCache.ContainsKey(path))
		{
			if (!isReusable)
			{
				// Non-reusable callers all share this one cached instance, which stays parented
				// under the inactive container.
				return m_objectsCache[path] as GameObject;
			}

			m_cachedObject = m_objectsCache[path] as GameObject;

			if (m_cachedObject == null)
			{
				throw new Exception("Cached object is null");
			}

			// Clones the cached instance rather than the prefab. The name is reset because
			// Instantiate appends "(Clone)", which would break the pool key.
			m_loadedObject = Instantiate(m_objectsCache[path] as GameObject);
			m_loadedObject.name = path;

			return m_loadedObject;
		}

		m_loadedObject = Resources.Load<GameObject>(path);

		if (m_loadedObject == null)
		{
			throw new Exception("Resource does not exist");
		}

		// The first load of a path stores an instantiated copy, not the prefab asset itself, so
		// this copy is the one that later loads reuse or clone.
		m_objectForCaching = Instantiate(m_loadedObject);
		m_objectForCaching.name = path;
		m_objectForCaching.transform.SetParent(m_cacheContainer.transform);

		m_objectsCache.Add(path, m_objectForCaching);

		if (!isReusable)
		{
			return m_objectForCaching;
		}

		m_reusableObject = Instantiate(m_objectForCaching);
		m_reusableObject.name = path;

		return m_reusableObject;
	}
}
