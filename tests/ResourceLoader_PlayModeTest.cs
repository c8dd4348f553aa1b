/*
 * Play mode tests that check the ResourceLoader's pool and loading behaviour through its public
 * methods and its child transforms. After Start, the loader has one child. The first object pooled
 * under a name adds a second child, the group, at index 1, and the tests destroy that child to
 * fake a missing group. Many tests expect a plain Exception with a fixed message. Tests that
 * destroy objects yield a frame first, because Unity removes destroyed objects at the end of the
 * frame. TearDown reloads the test scene so each test starts from a new scene.
 */
using System;

using NUnit.Framework;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;

using System.Collections;

public class ResourceLoader_PlayModeTest
{
	private ResourceLoader m_resourceManager;

	[SetUp]
	public void SetUp()
	{
		// Each test gets its own loader on a new GameObject.
		m_resourceManager = new GameObject("ResourceManager").AddComponent<ResourceLoader>();
		// The tests count on Start having run, as after the frame a scene object gets before a test.
		EngineLoop.RunFrame();
	}

	[TearDown]
	public void TearDown()
	{
		// Loading the scene replaces the current one and discards the objects the previous test
		// made.
		SceneManager.LoadScene("test-scene");
	}

	/// <summary>
	/// Calling Start a second time must still leave exactly one child once the frame ends.
	/// </summary>
	[UnityTest]
	public IEnumerator Start_Pass()
	{
		m_resourceManager.Start();
		yield return null;
		Assert.That(m_resourceManager.transform.childCount, Is.EqualTo(1));
	}

	/// <summary>
	/// After OnDestroy and one frame, the loader must have no children left.
	/// </summary>
	[UnityTest]
	public IEnumerator OnDestroy_Pass()
	{
		m_resourceManager.OnDestroy();
		yield return null;
		Assert.That(m_resourceManager.transform.childCount, Is.EqualTo(0));
	}

	/// <summary>
	/// Null and empty cache names both throw the same message.
	/// </summary>
	[Test]
	public void GetReusableFromPool_Exception_CacheNameIsNull()
	{
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.GetReusableFromPool(null);
		});
		Assert.That(ex.Message, Is.EqualTo("Cache name is null or empty"));
	}

	[Test]
	public void GetReusableFromPool_Exception_CacheNameIsEmpty()
	{
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.GetReusableFromPool(string.Empty);
		});
		Assert.That(ex.Message, Is.EqualTo("Cache name is null or empty"));
	}

	/// <summary>
	/// After OnDestroy, getting from the pool expects the message for a missing groups pool. The
	/// remove, clean and load tests below repeat this setup.
	/// </summary>
	[UnityTest]
	public IEnumerator GetReusableFromPool_Exception_ObjectsGroupsPoolIsNull()
	{
		m_resourceManager.OnDestroy();
		yield return null;
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.GetReusableFromPool("test/test-object");
		});
		Assert.That(ex.Message, Is.EqualTo("Objects groups pool is null"));
	}

	/// <summary>
	/// The group is destroyed while the loader still holds it, so the next get finds an entry whose
	/// group is gone.
	/// </summary>
	[UnityTest]
	public IEnumerator GetReusableFromPool_Exception_SelectedPoolGroupIsNull()
	{
		m_resourceManager.PutReusableInPool(new GameObject("test/test-object"));
		UnityEngine.Object.Destroy(m_resourceManager.transform.GetChild(1).gameObject);
		yield return null;
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.GetReusableFromPool("test/test-object");
		});
		Assert.That(ex.Message, Is.EqualTo("Selected pool group is null"));
	}

	/// <summary>
	/// An empty pool returns null instead of throwing.
	/// </summary>
	[Test]
	public void GetReusableFromPool_Pass_NotHaveReusable()
	{
		GameObject reusable = m_resourceManager.GetReusableFromPool("test/test-object");
		Assert.That(reusable, Is.Null);
	}

	/// <summary>
	/// A pooled object comes back detached from its group, keeps its name, and leaves the group
	/// empty but still in place.
	/// </summary>
	[Test]
	public void GetReusableFromPool_Pass_HaveReusable()
	{
		m_resourceManager.PutReusableInPool(new GameObject("test/test-object"));
		GameObject reusable = m_resourceManager.GetReusableFromPool("test/test-object");
		Assert.That(reusable, Is.Not.Null);
		Assert.That(reusable.transform.parent, Is.Null);
		Assert.That(reusable.name, Is.EqualTo("test/test-object"));
		Assert.That(m_resourceManager.transform.GetChild(1).childCount, Is.EqualTo(0));
	}

	[Test]
	public void PutReusableInPool_Exception_ReusableIsNull()
	{
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.PutReusableInPool(null);
		});
		Assert.That(ex.Message, Is.EqualTo("Reusable is null"));
	}

	/// <summary>
	/// With the group destroyed, a second put of the same name must report the missing pool rather
	/// than make a new group.
	/// </summary>
	[UnityTest]
	public IEnumerator PutReusableInPool_Exception_SelectedPoolIsNull()
	{
		m_resourceManager.PutReusableInPool(new GameObject("test/test-object"));
		UnityEngine.Object.Destroy(m_resourceManager.transform.GetChild(1).gameObject);
		yield return null;
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.PutReusableInPool(new GameObject("test/test-object"));
		});
		Assert.That(ex.Message, Is.EqualTo("Selected pool is null"));
	}

	/// <summary>
	/// The first put creates the group child and holds the object in it.
	/// </summary>
	[Test]
	public void PutReusableInPool_Pass_NotHaveReusable()
	{
		m_resourceManager.PutReusableInPool(new GameObject("test/test-object"));
		Assert.That(m_resourceManager.transform.childCount, Is.EqualTo(2));
		Assert.That(m_resourceManager.transform.GetChild(1).childCount, Is.EqualTo(1));
	}

	/// <summary>
	/// A second object with the same name joins the existing group rather than adding a third
	/// child.
	/// </summary>
	[Test]
	public void PutReusableInPool_Pass_HaveReusable()
	{
		m_resourceManager.PutReusableInPool(new GameObject("test/test-object"));
		m_resourceManager.PutReusableInPool(new GameObject("test/test-object"));
		Assert.That(m_resourceManager.transform.childCount, Is.EqualTo(2));
		Assert.That(m_resourceManager.transform.GetChild(1).childCount, Is.EqualTo(2));
	}

	[Test]
	public void RemoveReusableGroupFromPool_Exception_CacheNameIsNull()
	{
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.RemoveReusableGroupFromPool(null);
		});
		Assert.That(ex.Message, Is.EqualTo("Cache name is null or empty"));
	}
	
	[Test]
	public void RemoveReusableGroupFromPool_Exception_CacheNameIsEmpty()
	{
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.RemoveReusableGroupFromPool("");
		});
		Assert.That(ex.Message, Is.EqualTo("Cache name is null or empty"));
	}

	[UnityTest]
	public IEnumerator RemoveReusableGroupFromPool_Exception_ObjectsGroupsPoolIsNull()
	{
		m_resourceManager.OnDestroy();
		yield return null;
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.RemoveReusableGroupFromPool("test/test-object");
		});
		Assert.That(ex.Message, Is.EqualTo("Objects groups pool is null"));
	}
	
	/// <summary>
	/// Removing a name that was never pooled must throw.
	/// </summary>
	[Test]
	public void RemoveReusableGroupFromPool_Exception_ObjectsGroupsPoolDoesNotContainSelectedCacheName()
	{
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.RemoveReusableGroupFromPool("test/test-object");
		});
		Assert.That(ex.Message, Is.EqualTo("Object groups pool does not contain selected cache name"));
	}

	[UnityTest]
	public IEnumerator RemoveReusableGroupFromPool_Exception_SelectedPoolIsNull()
	{
		m_resourceManager.PutReusableInPool(new GameObject("test/test-object"));
		UnityEngine.Object.Destroy(m_resourceManager.transform.GetChild(1).gameObject);
		yield return null;
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.RemoveReusableGroupFromPool("test/test-object");
		});
		Assert.That(ex.Message, Is.EqualTo("Selected pool is null"));
	}

	/// <summary>
	/// After removal and one frame, only the child made by Start remains.
	/// </summary>
	[UnityTest]
	public IEnumerator RemoveReusableGroupFromPool_Pass()
	{
		m_resourceManager.PutReusableInPool(new GameObject("test/test-object"));
		m_resourceManager.RemoveReusableGroupFromPool("test/test-object");
		yield return null;
		Assert.That(m_resourceManager.transform.childCount, Is.EqualTo(1));
	}

	[UnityTest]
	public IEnumerator CleanStorage_Exception_ObjectsGroupsPoolIsNull()
	{
		m_resourceManager.OnDestroy();
		yield return null;
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.CleanStorage();
		});
		Assert.That(ex.Message, Is.EqualTo("Objects groups pool is null"));
	}

	/// <summary>
	/// These cases are marked ignored, as the test states it cannot create the condition.
	/// </summary>
	[Test]
	public void CleanStorage_Exception_ObjectsCacheIsNull()
	{
		Assert.Ignore("Can not simulate this case");
	}

	[Test]
	public void Load_Exception_PathIsNull()
	{
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.Load(null);
		});
		Assert.That(ex.Message, Is.EqualTo("Path is null or empty"));
	}

	[Test]
	public void Load_Exception_PathIsEmpty()
	{
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.Load(string.Empty);
		});
		Assert.That(ex.Message, Is.EqualTo("Path is null or empty"));
	}

	/// <summary>
	/// Unlike the other OnDestroy tests, Load expects the message about the objects cache
	/// container.
	/// </summary>
	[UnityTest]
	public IEnumerator Load_Exception_ObjectsGroupsPoolIsNull()
	{
		m_resourceManager.OnDestroy();
		yield return null;
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.Load("test/test-object");
		});
		Assert.That(ex.Message, Is.EqualTo("Objects cache container is null"));
	}

	[Test]
	public void Load_Exception_ObjectsCacheIsNull()
	{
		Assert.Ignore("Can not simulate this case");
	}

	/// <summary>
	/// These tests rely on a loadable resource at test/test-object and on no resource at the other
	/// path.
	/// </summary>
	[Test]
	public void Load_Exception_ResourceDoesNotExist()
	{
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.Load("test/test-object-that-does-not-exist");
		});
		Assert.That(ex.Message, Is.EqualTo("Resource does not exist"));
	}

	/// <summary>
	/// The object from a non-reusable load is destroyed, so a later reusable load of the same path
	/// must report a null cached object.
	/// </summary>
	[UnityTest]
	public IEnumerator Load_Exception_CachedObjecIsNull()
	{
		var go = m_resourceManager.Load("test/test-object");
		UnityEngine.Object.Destroy(go);
		yield return null;
		var ex = Assert.Throws<Exception>(() =>
		{
			m_resourceManager.Load("test/test-object", isReusable: true);
		});
		Assert.That(ex.Message, Is.EqualTo("Cached object is null"));
	}

	/// <summary>
	/// Non-reusable loads of one path return the same object each time.
	/// </summary>
	[Test]
	public void Load_Pass_NotReusable()
	{
		var go1 = m_resourceManager.Load("test/test-object");
		var go2 = m_resourceManager.Load("test/test-object");
		Assert.That(go1, Is.EqualTo(go2));
	}

	/// <summary>
	/// Reusable loads give a new object each time until one is returned to the pool, and the next
	/// load then hands back that same object.
	/// </summary>
	[Test]
	public void Load_Pass_Reusable()
	{
		var go1 = m_resourceManager.Load("test/test-object", isReusable: true);
		var go2 = m_resourceManager.Load("test/test-object", isReusable: true);
		Assert.That(go1, Is.Not.EqualTo(go2));
		m_resourceManager.PutReusableInPool(go1);
		var go3 = m_resourceManager.Load("test/test-object", isReusable: true);
		Assert.That(go1, Is.EqualTo(go3));
	}
}
