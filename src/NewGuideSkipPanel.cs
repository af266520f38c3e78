/*
 * When enabled, slides the skip window in and then freezes time. BtnSkip records WorldMap and
 * Level0 with MonitorData and loads LoadingScene, while BtnNoSkip restores the saved time scale,
 * slides the window out and resumes the guide manager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// 跳过引导的提示面板
/// </summary>
public class NewGuideSkipPanel : MonoBehaviour
{

    public GameObject window;
    float oriTimeScale = 1;
    Sequence showSequence;
    public NewGuideManager newGuideManager;

    #region
    void Start()
    {

    }

    void Update()
    {

    }

    private void OnEnable()
    {
        oriTimeScale = Time.timeScale;
        showSequence = DOTween.Sequence().Append(window.transform.DOLocalMoveY(0, 0.4f)).AppendCallback(() =>
        {
            Time.timeScale = 0;
        });
    }

    public void BtnSkip()
    {
        MonitorData.Instance.SetLoadScene(SceneName.WorldMap, SceneName.Level0);
        // Killing the show sequence stops its callback from setting timeScale to 0 after this
        // point.
        if (showSequence != null) showSequence.Kill();
        SceneManager.LoadScene("LoadingScene");
    }

    public void BtnNoSkip()
    {
        if (showSequence != null) showSequence.Kill();
        Time.timeScale = oriTimeScale;
        DOTween.Sequence().Append(window.transform.DOLocalMoveY(window.transform.localPosition.y + 1080, 0.4f)).AppendCallback(() =>
        {
            this.gameObject.SetActive(false);
            // Setting isWork back to true lets NewGuideManager.Update run again.
            newGuideManager.isWork = true;
        });
    }
    #endregion
}
