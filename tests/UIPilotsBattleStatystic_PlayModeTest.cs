/*
 * Play-mode NUnit tests for UIPilotsBattleStatystics. SetUp creates a ResourceLoader, runs one
 * engine frame, and then builds the component with its own transform as the container. It calls
 * Init with the loader and fills a random-length array of default rows. The Display tests check
 * the exception message for each rejected input, and check that one child appears per row. The
 * Clean tests check the null-container error, and that a frame after Clean no children remain.
 * TearDown destroys the scene's active objects so each test starts from its own SetUp.
 */
using NUnit.Framework;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.TestTools;
using Random = UnityEngine.Random;

public class UIPilotsBattleStatystic_PlayModeTest
{
    /// <summary>
    /// Component under test, rebuilt in every SetUp.
    /// </summary>
    UIPilotsBattleStatystics m_uiPilotsBattleStatystics;
    /// <summary>
    /// Rows handed to Display; their count varies between runs, so the count assertions compare
    /// against m_data.Length rather than a fixed number.
    /// </summary>
    UIBattleStatisticTopData[] m_data;
    ResourceLoader m_resourceLoader;

    [SetUp]
    public void SetUp()
    {
        // Display needs a resource loader to instantiate the row template, given through Init.
        m_resourceLoader = new GameObject().AddComponent<ResourceLoader>();
        // Load needs the tables that the loader's Start creates.
        EngineLoop.RunFrame();

        m_uiPilotsBattleStatystics = new GameObject("UIBattleStatisticTopEntity").AddComponent<UIPilotsBattleStatystics>();
        // The container is the component's own transform, so transform.childCount in the count
        // tests counts exactly the rows Display instantiates.
        m_uiPilotsBattleStatystics.container = m_uiPilotsBattleStatystics.transform;
        m_uiPilotsBattleStatystics.templatePath = "test/ui/battlestatistic-top-entity";
        m_uiPilotsBattleStatystics.Init(m_resourceLoader);

        // At least one and at most 99 rows so count checks never run on an empty list.
        m_data = new UIBattleStatisticTopData[Random.Range(1, 100)];
        for (int i = 0; i < m_data.Length; i++)
        {
            m_data[i] = new UIBattleStatisticTopData();
        }
    }

    [TearDown]
    public void TearDown()
    {
        // FindObjectsOfType returns active objects only, which includes the loader and the
        // component created in SetUp.
        var gameObjects = GameObject.FindObjectsOfType<GameObject>();
        foreach(var go in gameObjects)
        {
            // Destroy is deferred to the end of the frame, so the objects are still present until
            // that frame finishes.
            GameObject.Destroy(go);
        }
    }

    #region Display

    [Test]
    public void Display_TemplatePathIsNull()
    {
        m_uiPilotsBattleStatystics.templatePath = null;

        // NUnit's Assert.Throws matches the exact type, so a subclass of System.Exception thrown
        // by Display would fail this test.
        var exception = Assert.Throws<System.Exception>(() =>
        {
            m_uiPilotsBattleStatystics.Display(m_data);
        });

        // The message must match character for character.
        Assert.That(exception.Message, Is.EqualTo("Template path null or empty"));
    }

    [Test]
    public void Display_TemplatePathIsEmpty()
    {
        // An empty path expects the same message as null, so Display treats the two cases alike.
        m_uiPilotsBattleStatystics.templatePath = string.Empty;

        var exception = Assert.Throws<System.Exception>(() =>
        {
            m_uiPilotsBattleStatystics.Display(m_data);
        });

        Assert.That(exception.Message, Is.EqualTo("Template path null or empty"));
    }

    [Test]
    public void Display_ContainerIsNull()
    {
        m_uiPilotsBattleStatystics.container = null;

        var exception = Assert.Throws<System.Exception>(() =>
        {
            m_uiPilotsBattleStatystics.Display(m_data);
        });

        Assert.That(exception.Message, Is.EqualTo("Container is null"));
    }

    [Test]
    public void Display_DataIsNull()
    {
        var exception = Assert.Throws<System.Exception>(() =>
        {
            // Only the data argument is invalid here; path, container and loader keep their SetUp
            // values.
            m_uiPilotsBattleStatystics.Display(null);
        });

        Assert.That(exception.Message, Is.EqualTo("Selected data is null"));
    }

    [Test]
    public void Display_NotInit()
    {
        // Init with null leaves the component uninitialised, so Display must refuse.
        m_uiPilotsBattleStatystics.Init(null);

        var exception = Assert.Throws<System.Exception>(() =>
        {
            m_uiPilotsBattleStatystics.Display(m_data);
        });

        Assert.That(exception.Message, Is.EqualTo("UIPilotsBattleStatystics is not initialized"));
    }

    [Test]
    public void Display_IsNotIDisplayable()
    {
        // This resource loads but has no IDisplayable row component.
        m_uiPilotsBattleStatystics.templatePath = "test/empty-object";

        var exception = Assert.Throws<System.Exception>(() =>
        {
            m_uiPilotsBattleStatystics.Display(m_data);
        });

        Assert.That(exception.Message, Is.EqualTo("Loaded object is not IDisplayable<UIBattleStatisticTopData>"));
    }

    [Test]
    public void Display_DisplayedEntitiesCount()
    {
        // This is a plain [Test], so instantiated rows must already be children in the same frame
        // the count is read.
        m_uiPilotsBattleStatystics.Display(m_data);

        // One child is expected per data row, including the container check.
        Assert.That(m_uiPilotsBattleStatystics.transform.childCount, Is.EqualTo(m_data.Length));
    }

    [Test]
    public void Display_DisplaySomeEntitiesIsNull()
    {
        // Passes if a null row does not throw.
        m_data[0] = null;
        m_uiPilotsBattleStatystics.Display(m_data);
    }

    #endregion

    #region Clean

    [Test]
    public void Clean_ContainerIsNull()
    {
        // Clean validates the container just as Display does.
        m_uiPilotsBattleStatystics.container = null;

        var exception = Assert.Throws<System.Exception>(() =>
        {
            m_uiPilotsBattleStatystics.Clean();
        });

        Assert.That(exception.Message, Is.EqualTo("Container is null"));
    }

    [UnityTest]
    public IEnumerator Clean_DisplayedEntitiesCount()
    {
        // Display runs first so there is at least one child for Clean to remove; without it the
        // zero-count check would pass trivially.
        m_uiPilotsBattleStatystics.Display(m_data);

        m_uiPilotsBattleStatystics.Clean();

        // Waits a frame because Destroy only takes effect at its end.
        yield return null;

        // A non-zero count here means Clean left rows under the container.
        Assert.That(m_uiPilotsBattleStatystics.transform.childCount, Is.EqualTo(0));
    }

    #endregion
}
