/*
 * Shows one rewarded-ad slot: Set stores the reward and state and updates the icons and button,
 * Update then swaps the button for a not-available label each frame while the slot is Active, and
 * a click asks Game.Monetization to show an ad whose completion pays the reward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AdBehavior : MonoBehaviour
{
    public enum EState
    {
        Completed,
        Active,
        Locked,
    }

    public struct Info
    {
        public int Reward;
        public EState State;
    }

    [SerializeField] private Button m_Button;
    [SerializeField] private RectTransform m_NotAviableText;
    [SerializeField] private Text m_RewardText;
    [SerializeField] private RectTransform m_LockIcon;
    [SerializeField] private RectTransform m_CompletedIcon;

    private Info m_Info;
    private Action m_OnWatched;

    private void Awake()
    {
        m_Button.onClick.AddListener(PlayAd);
    }

    public void Set(Info info, Action onWatched)
    {
        m_Info = info;
        m_OnWatched = onWatched;

        m_LockIcon.gameObject.SetActive(info.State == EState.Locked);
        m_CompletedIcon.gameObject.SetActive(info.State == EState.Completed);
        m_RewardText.text = info.Reward.ToString();

        // Completed and Locked slots keep a visible but disabled button and hide the label; Update
        // returns early for them, so this layout stays.
        if (info.State != EState.Active)
        {
            m_Button.gameObject.SetActive(true);
            m_Button.interactable = false;
            m_NotAviableText.gameObject.SetActive(false);
        }
        else
        {
            m_Button.interactable = true;
        }
    }

    private void Update()
    {
        if (m_Info.State != EState.Active)
        {
            return;
        }

        bool ready = Game.Monetization.IsAdReady();

        m_Button.gameObject.SetActive(ready);
        m_NotAviableText.gameObject.SetActive(!ready);
    }

    private void PlayAd()
    {
        Game.Monetization.ShowAd(OnWatched, null);
    }

    /// <summary>
    /// Pays the stored reward before invoking the caller's callback; a null callback is skipped.
    /// </summary>
    private void OnWatched()
    {
        Player.AddMoney(m_Info.Reward);
        m_OnWatched?.Invoke();
    }
}
