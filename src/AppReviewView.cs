/*
 * Review prompt panel. Show pops the panel in from 70% scale over 0.2 s. The Yes answer opens the
 * review URL and records a flag before hiding, and the No answer only hides the panel.
 */
using UnityEngine;
using DG.Tweening;

public class AppReviewView : AbstractUIView
{
    public GameObject panel;
    public void Awake()
    {
       
    }


    public override void Init(object[] p)
    {
        
    }

    public override void Show()
    {
        // The scale is reset before the panel is activated, so every Show replays the pop-in tween
        // from 0.7 to 1.
        panel.transform.localScale = Vector3.one * 0.7f;
        panel.transform.DOScale(Vector3.one, 0.2f);
        gameObject.SetActive(true);
    }

    public override void Hide()
    {
        gameObject.SetActive(false);
    }

    public override void UpdateView()
    {
        
    }

    public void OnYes()
    {
        Application.OpenURL("market://details?id=com.example.arapp");
        // The key is written whether or not the URL actually opened.
        PlayerPrefs.SetInt("reviewed", 1);
        Hide();
    }

    public void OnNo()
    {
        Hide();
    }

    void OnEnable()
    {
    }
    
}
