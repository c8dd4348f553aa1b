/*
 * Play-mode tests for UIBattleStatisticTopEntity.Display. SetUp builds the component on a new
 * GameObject with fixed place colors and gives every reference a fresh Image or Text on its own
 * GameObject, plus empty data. The null tests clear one reference and match the exact exception
 * text, so they depend on the messages Display throws. The other tests set one data field and
 * compare the matching output.
 */
using NUnit.Framework;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleStatisticTopEntity_PlayModeTest
{
    UIBattleStatisticTopEntity m_uiBattleStatisticTopEntity;
    UIBattleStatisticTopData m_data;

    [SetUp]
    public void SetUp()
    {
        // Fresh data has number 0 and zero counts, so no place color applies and each count shows
        // as 0 unless a test sets it.
        m_data = new UIBattleStatisticTopData();

        m_uiBattleStatisticTopEntity = new GameObject("UIBattleStatisticTopEntity").AddComponent<UIBattleStatisticTopEntity>();

        // The three colors differ from each other and from an Image's default white, so each color
        // test can tell which branch assigned the color.
        m_uiBattleStatisticTopEntity.firstPlaceBackgroundColor = Color.green;
        m_uiBattleStatisticTopEntity.secondPlaceBackgroundColor = Color.yellow;
        m_uiBattleStatisticTopEntity.thirdPlaceColor = Color.red;

        m_uiBattleStatisticTopEntity.background = new GameObject("background").AddComponent<Image>();
        m_uiBattleStatisticTopEntity.numberText = new GameObject("numberText").AddComponent<Text>();
        m_uiBattleStatisticTopEntity.nameText = new GameObject("nameText").AddComponent<Text>();
        m_uiBattleStatisticTopEntity.battlesText = new GameObject("battlesText").AddComponent<Text>();
        m_uiBattleStatisticTopEntity.winsText = new GameObject("winsText").AddComponent<Text>();
        m_uiBattleStatisticTopEntity.killsText = new GameObject("killsText").AddComponent<Text>();
        // The bounty text sits on a GameObject named losesText; Display only uses the reference,
        // so the name has no effect.
        m_uiBattleStatisticTopEntity.bountyText = new GameObject("losesText").AddComponent<Text>();
    }

    [TearDown]
    public void TearDown()
    {
        // FindObjectsOfType finds active objects in the loaded scenes, and Destroy takes effect at
        // frame end. This removes everything SetUp created, along with any other active scene
        // objects.
        var gameObjects = GameObject.FindObjectsOfType<GameObject>();
        foreach (var go in gameObjects)
        {
            GameObject.Destroy(go);
        }
    }

    [Test]
    public void Display_BackgroundImageIsNull()
    {
        // Each null test clears exactly one reference while the rest stay set. Because Display
        // checks references before data, and the data is not null here, only the cleared reference
        // can produce the message.
        m_uiBattleStatisticTopEntity.background = null;
        var exception = Assert.Throws<System.Exception>(() =>
        {
            m_uiBattleStatisticTopEntity.Display(m_data);
        });

        Assert.That(exception.Message, Is.EqualTo("Background image component is null"));
    }

    [Test]
    public void Display_NumberTextIsNull()
    {
        m_uiBattleStatisticTopEntity.numberText = null;
        var exception = Assert.Throws<System.Exception>(() =>
        {
            m_uiBattleStatisticTopEntity.Display(m_data);
        });

        Assert.That(exception.Message, Is.EqualTo("Number text component is null"));
    }

    [Test]
    public void Display_NameTextIsNull()
    {
        m_uiBattleStatisticTopEntity.nameText = null;
        var exception = Assert.Throws<System.Exception>(() =>
        {
            m_uiBattleStatisticTopEntity.Display(m_data);
        });

        Assert.That(exception.Message, Is.EqualTo("Name text component is null"));
    }
    [Test]
    public void Display_BattlesTextIsNull()
    {
        m_uiBattleStatisticTopEntity.battlesText = null;
        var exception = Assert.Throws<System.Exception>(() =>
        {
            m_uiBattleStatisticTopEntity.Display(m_data);
        });

        Assert.That(exception.Message, Is.EqualTo("Battles text component is null"));
    }

    [Test]
    public void Display_WinsTextIsNull()
    {
        m_uiBattleStatisticTopEntity.winsText = null;
        var exception = Assert.Throws<System.Exception>(() =>
        {
            m_uiBattleStatisticTopEntity.Display(m_data);
        });

        Assert.That(exception.Message, Is.EqualTo("Wins text component is null"));
    }

    [Test]
    public void Display_KillsTextIsNull()
    {
        m_uiBattleStatisticTopEntity.killsText = null;
        var exception = Assert.Throws<System.Exception>(() =>
        {
            m_uiBattleStatisticTopEntity.Display(m_data);
        });

        Assert.That(exception.Message, Is.EqualTo("Kills text component is null"));
    }

    [Test]
    public void Display_BountyTextIsNull()
    {
        m_uiBattleStatisticTopEntity.bountyText = null;
        var exception = Assert.Throws<System.Exception>(() =>
        {
            m_uiBattleStatisticTopEntity.Display(m_data);
        });

        Assert.That(exception.Message, Is.EqualTo("Bounty text component is null"));
    }

    [Test]
    public void Display_DataIsNull()
    {
        var exception = Assert.Throws<System.Exception>(() =>
        {
            // All references are set, so the data check is the only one that can throw.
            m_uiBattleStatisticTopEntity.Display(null);
        });

        Assert.That(exception.Message, Is.EqualTo("Selected data is null"));
    }

    [Test]
    public void Display_FirstPlaceColor()
    {
        m_data.number = 1;

        m_uiBattleStatisticTopEntity.Display(m_data);

        // The background starts white, so a match proves Display assigned the first-place color
        // rather than leaving it unchanged.
        Assert.That(m_uiBattleStatisticTopEntity.background.color, Is.EqualTo(m_uiBattleStatisticTopEntity.firstPlaceBackgroundColor));
    }

    [Test]
    public void Display_SecondPlaceColor()
    {
        m_data.number = 2;

        m_uiBattleStatisticTopEntity.Display(m_data);

        Assert.That(m_uiBattleStatisticTopEntity.background.color, Is.EqualTo(m_uiBattleStatisticTopEntity.secondPlaceBackgroundColor));
    }

    [Test]
    public void Display_ThirdPlaceColor()
    {
        m_data.number = 3;

        m_uiBattleStatisticTopEntity.Display(m_data);

        Assert.That(m_uiBattleStatisticTopEntity.background.color, Is.EqualTo(m_uiBattleStatisticTopEntity.thirdPlaceColor));
    }

    [Test]
    public void Display_Number()
    {
        // The int overload excludes 10000, so values run from 0 to 9999, for example 7 or 4 321.
        int number = UnityEngine.Random.Range(0, 10000);

        m_data.number = number;

        m_uiBattleStatisticTopEntity.Display(m_data);

        // The expected text comes from the same ru N0 call, so the test checks that Display uses
        // that format rather than a literal string.
        Assert.That(m_uiBattleStatisticTopEntity.numberText.text, Is.EqualTo(number.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat)));
    }

    [Test]
    public void Display_Name()
    {
        // Name is plain text and must be copied unchanged.
        m_data.name = "name";

        m_uiBattleStatisticTopEntity.Display(m_data);

        Assert.That(m_uiBattleStatisticTopEntity.nameText.text, Is.EqualTo("name"));
    }

    [Test]
    public void Display_Battles()
    {
        // This follows the number test's pattern for the battles field; wins and kills below
        // repeat it for their own fields.
        int battles = UnityEngine.Random.Range(0, 10000);

        m_data.battles = battles;

        m_uiBattleStatisticTopEntity.Display(m_data);

        Assert.That(m_uiBattleStatisticTopEntity.battlesText.text, Is.EqualTo(battles.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat)));
    }

    [Test]
    public void Display_Wins()
    {
        int wins = UnityEngine.Random.Range(0, 10000);

        m_data.wins = wins;

        m_uiBattleStatisticTopEntity.Display(m_data);

        Assert.That(m_uiBattleStatisticTopEntity.winsText.text, Is.EqualTo(wins.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat)));
    }

    [Test]
    public void Display_Kills()
    {
        int kills = UnityEngine.Random.Range(0, 10000);

        m_data.kills = kills;

        m_uiBattleStatisticTopEntity.Display(m_data);

        Assert.That(m_uiBattleStatisticTopEntity.killsText.text, Is.EqualTo(kills.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat)));
    }

    [Test]
    public void Display_Bounty()
    {
        // Bounty is ready-made text, so Display must pass it through without any number
        // formatting.
        m_data.bounty = "2 500 CRY";

        m_uiBattleStatisticTopEntity.Display(m_data);

        Assert.That(m_uiBattleStatisticTopEntity.bountyText.text, Is.EqualTo("2 500 CRY"));
    }
}
