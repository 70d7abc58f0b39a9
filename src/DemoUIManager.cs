/*
 * Drives two parallel dissolve demos, one for a box of MeshRenderers and one for a character of
 * SkinnedMeshRenderers, by writing a _BurnAmount float to their materials. Each demo has a button
 * group in which ShowOneInGroup keeps one control visible at a time, moving from the dissolve
 * button to the progress scrollbar to the re-show button. Awake zeroes the materials, wires the
 * listeners and shows the dissolve button. Update then advances a running dissolve each frame.
 * Each demo's lock flag is true while idle and false while a dissolve runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoUIManager : MonoBehaviour
{
    #region Box
    public GameObject boxGameObject;
    public Toggle boxRotateToggle;
    public Button dissolveBoxButton;
    public Scrollbar boxScrollbar;
    public Button reShowEthanButton;

    private MeshRenderer[] m_BoxMeshRenderers;
    /// <summary>
    /// True while the box is idle and waiting for a click; false while Update is advancing the
    /// burn.
    /// </summary>
    private bool m_DissolveBoxLock;
    private float m_BoxBurnAmount;
    /// <summary>
    /// Burn units per second: at 0.2 the amount climbs from 0 past 1 in about five seconds, for
    /// example 60 frames of 1/60 s add 0.2.
    /// </summary>
    private float m_BoxBurnSpeed = 0.2f;
    /// <summary>
    /// Controls for the box demo, of which ShowOneInGroup leaves only one active.
    /// </summary>
    private Selectable[] m_BoxGroup;
    #endregion


    #region Ethan
    public GameObject ethanGameObject;
    public Toggle ethanRotateToggle;
    public Button dissolveEthanButton;
    public Scrollbar ethanScrollbar;
    public Button reShowBoxButton;

    private SkinnedMeshRenderer[] m_EthanSkinnedMeshRenderers;
    private bool m_DissolveEthanLock;
    private float m_EthanBurnAmount;
    private float m_EthanBurnSpeed = 0.2f;
    private Selectable[] m_EthanGroup;
    #endregion


    private void Awake()
    {
        #region Box init
        // The group is built first because ShowOneInGroup at the end of this block reads it.
        m_BoxGroup = new Selectable[] { dissolveBoxButton, boxScrollbar, reShowBoxButton };
        m_BoxMeshRenderers = boxGameObject.GetComponentsInChildren<MeshRenderer>();
        if (m_BoxMeshRenderers != null)
        {
            for (int i = 0; i < m_BoxMeshRenderers.Length; i++)
            {
                foreach (Material material in m_BoxMeshRenderers[i].materials)
                {
                    // Every material starts with _BurnAmount at 0, the same value the re-show
                    // button restores.
                    material.SetFloat("_BurnAmount", 0);
                }
            }
        }

        boxRotateToggle.onValueChanged.AddListener(delegate (bool check)
        {

        });
        dissolveBoxButton.onClick.AddListener(delegate ()
        {
            // Acts only from the idle state, so extra clicks cannot restart a running dissolve;
            // clearing the lock hands control to Update.
            if (m_DissolveBoxLock == true)
            {
                m_DissolveBoxLock = false;
                ShowOneInGroup(m_BoxGroup, boxScrollbar);
            }
        });
        // Restores the idle state: the lock is set, the scrollbar emptied, every material put back
        // to 0, and then only the dissolve button is shown.
        reShowBoxButton.onClick.AddListener(delegate ()
        {
            m_DissolveBoxLock = true;
            boxScrollbar.value = 0;
            boxScrollbar.size = 0;

            for (int i = 0; i < m_BoxMeshRenderers.Length; i++)
            {
                foreach (Material material in m_BoxMeshRenderers[i].materials)
                {
                    material.SetFloat("_BurnAmount", 0);
                }
            }

            ShowOneInGroup(m_BoxGroup, dissolveBoxButton);
        });

        boxRotateToggle.isOn = false;
        m_DissolveBoxLock = true;
        ShowOneInGroup(m_BoxGroup, dissolveBoxButton);
        #endregion


        #region Ethan init
        // Same setup as the box, using the skinned renderers and the Ethan controls and flags.
        m_EthanGroup = new Selectable[] { dissolveEthanButton, ethanScrollbar, reShowEthanButton };
        m_EthanSkinnedMeshRenderers = ethanGameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        if (m_EthanSkinnedMeshRenderers != null)
        {
            for (int i = 0; i < m_EthanSkinnedMeshRenderers.Length; i++)
            {
                foreach (Material material in m_EthanSkinnedMeshRenderers[i].materials)
                {
                    material.SetFloat("_BurnAmount", 0);
                }
            }
        }

        ethanRotateToggle.onValueChanged.AddListener(delegate (bool check)
        {

        });
        dissolveEthanButton.onClick.AddListener(delegate ()
        {
            if (m_DissolveEthanLock == true)
            {
                m_DissolveEthanLock = false;
                ShowOneInGroup(m_EthanGroup, ethanScrollbar);
            }
        });
        reShowEthanButton.onClick.AddListener(delegate ()
        {
            m_DissolveEthanLock = true;
            ethanScrollbar.size = 0;
            ethanScrollbar.value = 0;

            for (int i = 0; i < m_EthanSkinnedMeshRenderers.Length; i++)
            {
                foreach (Material material in m_EthanSkinnedMeshRenderers[i].materials)
                {
                    material.SetFloat("_BurnAmount", 0);
                }
            }

            ShowOneInGroup(m_EthanGroup, dissolveEthanButton);
        });

        ethanRotateToggle.isOn = false;
        m_DissolveEthanLock = true;
        ShowOneInGroup(m_EthanGroup, dissolveEthanButton);
        #endregion
    }

    private void Update()
    {
        #region Box update
        if (m_DissolveBoxLock == false && m_BoxMeshRenderers != null)
        {
            if (m_BoxBurnAmount < 1)
            {
                m_BoxBurnAmount += m_BoxBurnSpeed * Time.deltaTime;
                boxScrollbar.size = m_BoxBurnAmount;
                // Value stays at 0 while size carries the progress, so the bar fills as the burn
                // grows.
                boxScrollbar.value = 0;

                for (int i = 0; i < m_BoxMeshRenderers.Length; i++)
                {
                    foreach (Material material in m_BoxMeshRenderers[i].materials)
                    {
                        material.SetFloat("_BurnAmount", m_BoxBurnAmount);
                    }
                }
            }
            else
            {
                // Once the amount reaches 1 it resets to 0 for the next run, but the materials
                // keep the last value written, which can be slightly above 1. The demo then waits
                // for the re-show button.
                m_BoxBurnAmount = 0;
                m_DissolveBoxLock = true;
                ShowOneInGroup(m_BoxGroup, reShowBoxButton);
            }
        }
        #endregion

        #region Ethan update
        // Mirrors the box update for the Ethan renderers and controls.
        if (m_DissolveEthanLock == false && m_EthanSkinnedMeshRenderers != null)
        {
            if (m_EthanBurnAmount < 1)
            {
                m_EthanBurnAmount += m_EthanBurnSpeed * Time.deltaTime;
                ethanScrollbar.size = m_EthanBurnAmount;
                ethanScrollbar.value = 0;

                for (int i = 0; i < m_EthanSkinnedMeshRenderers.Length; i++)
                {
                    foreach (Material material in m_EthanSkinnedMeshRenderers[i].materials)
                    {
                        material.SetFloat("_BurnAmount", m_EthanBurnAmount);
                    }
                }
            }
            else
            {
                m_EthanBurnAmount = 0;
                m_DissolveEthanLock = true;
                ShowOneInGroup(m_EthanGroup, reShowEthanButton);
            }
        }
        #endregion
    }

    /// <summary>
    /// Activates the GameObject of one and deactivates every other member; if one is not in
    /// Selectables, every member ends up hidden.
    /// </summary>
    private void ShowOneInGroup(Selectable[] Selectables, Selectable one)
    {
        GameObject tempOne = one.gameObject;
        for (int i = 0; i < Selectables.Length; i++)
        {
            GameObject tempSelectable = Selectables[i].gameObject;
            if (tempSelectable == tempOne)
            {
                tempSelectable.SetActive(true);
            }
            else
            {
                tempSelectable.SetActive(false);
            }
        }
    }
}
