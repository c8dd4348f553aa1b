/*
 * Tracks how many windows are open in a static total. A fade to full alpha counts the window as
 * open at once, while a fade below full alpha uncounts it only after that fade completes.
 */
using System;
using UnityEngine;

public class UIWindow : UIObject
{
    protected bool m_block;

    public static int openedWindows { get; set; }

    public bool isOpen { get; protected set; }

    public override void Show(float alpha, float time, Action callback)
    {
        // While a fade is running, m_block makes any further Show call do nothing, and its
        // callback never runs.
        if (!m_block)
        {
            m_block = true;

            if (!isOpen && alpha == 1f)
            {
                openedWindows++;
                isOpen = true;
            }

            base.Show(alpha, time, () =>
            {
                m_block = false;

                if (isOpen && alpha < 1f)
                {
                    openedWindows--;
                    isOpen = false;
                }

                if (callback != null)
                    callback();
            });
        }
    }
}
