/*
 * Builds a list of battle statistic lines under container from a prefab at templatePath. The
 * prefab is loaded through the loader given to Init, which must be called before Display. Display
 * clears earlier lines, checks its inputs and throws on any missing one. It then clones one line
 * per non-null entry, and each line displays its own entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPilotsBattleStatystics : MonoBehaviour, IDisplayable<UIBattleStatisticTopData[]>
{
    public string templatePath;

    public Transform container;

    /// <summary>
    /// Null until Init runs; Display throws while it is null.
    /// </summary>
    IStorageProvider<GameObject> m_resourceLoader;

    private List<GameObject> pilotLines = new List<GameObject>();


    public void Init(IStorageProvider<GameObject> loader)
    {
        m_resourceLoader = loader;
    }

    public void Display(UIBattleStatisticTopData[] data)
    {
        // Clean runs before the checks, so a missing container throws from Clean with the same
        // message.
        Clean();

        if (string.IsNullOrEmpty(templatePath))
        {
            throw new System.Exception("Template path null or empty");
        }

        if (container == null)
        {
            throw new System.Exception("Container is null");
        }

        if (data == null)
        {
            throw new System.Exception("Selected data is null");
        }


        if (m_resourceLoader == null)
        {
            throw new System.Exception("UIPilotsBattleStatystics is not initialized");
        }

        // This instance of the prefab is checked for the display interface, and every line is then
        // cloned from it; it is destroyed once the lines are made.
        GameObject prefabTemplate = Instantiate(m_resourceLoader.Load(templatePath, false));

        IDisplayable<UIBattleStatisticTopData> template = prefabTemplate.GetComponent<IDisplayable<UIBattleStatisticTopData>>();

        // The temporary instance is destroyed before throwing, so a wrong prefab leaves nothing in
        // the scene.
        if (template == null)
        {
            Destroy(prefabTemplate);
            throw new System.Exception("Loaded object is not IDisplayable<UIBattleStatisticTopData>");
        }

        for (int i = 0; i < data.Length; i++)
        {
            // Null entries are skipped without leaving a gap, so five entries with one null give
            // four lines.
            if (data[i] == null) continue;

            GameObject currentLine = Instantiate(prefabTemplate);

            currentLine.transform.SetParent(container);
            currentLine.transform.localScale = new Vector3(1f, 1f, 1f);
            currentLine.GetComponent<IDisplayable<UIBattleStatisticTopData>>().Display(data[i]);
            pilotLines.Add(currentLine);
        }

        // Lines were cloned from the instance, not the loaded asset, so they copy its state at
        // that moment.
        Destroy(prefabTemplate);
    }

    public void Clean()
    {
        // Lines are tracked in pilotLines, but Clean still requires container to be set.
        if (container == null)
        {
            throw new System.Exception("Container is null");
        }

        foreach(GameObject go in pilotLines)
        {
            Destroy(go.gameObject);
        }

        pilotLines.Clear();
    }
}
