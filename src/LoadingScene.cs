/*
 * Runs a loading screen between scenes: it silences audio, spawns one of three random effect
 * prefabs and shows a random tip that each button click advances. The coroutine fades the mask
 * out, loads the target scene with activation held back, fades the mask back in, and only then
 * lets the new scene switch in.
 */
using System.Collections;
using LitJson;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class LoadingScene : MonoBehaviour
{
    private int currIndex;
    public Button tipsBtn;
    public Transform canvas;
    public Image changeSceneMask;
    public RectTransform background;
    public Text loadText;
    /// <summary>
    /// Exclusive upper bound for tip numbers, so tip keys run 1 to 22.
    /// </summary>
    private int tipsCount = 23;  
    private AsyncOperation oper;  
    private string loadSceneName = string.Empty;

    void Start()
    {
        AudioController.Instance.BGMStop(false);
        AudioController.Instance.Clear();
        AudioController.Instance.SoundAllStop();
        // The int overload excludes the maximum, giving 1, 2 or 3.
        int rand = UnityEngine.Random.Range(1, 4);
        GameObject prefab = Resources.Load<GameObject>(string.Format("Prefabs/UI/Loading/effect_loading{0}", rand));
        GameObject effect = Instantiate(prefab, canvas, false);

        tipsBtn.onClick.AddListener(SetNextTips);
        rand = UnityEngine.Random.Range(1, tipsCount);
        while(rand == currIndex)
        {
            rand = UnityEngine.Random.Range(1, tipsCount);
        }
        currIndex = rand;
        // SetNextTips increments before showing, so a draw of 5 shows tip 6, and 22 wraps to tip
        // 1.
        SetNextTips();

        loadSceneName = MonitorData.Instance.GetLoadingScene().ToString();
        GC.Collect();

        // An empty name falls back to the main scene.
        if (!string.IsNullOrEmpty(loadSceneName))
        {
            StartCoroutine(LoadAsync(loadSceneName));
        }
        else
        {
            StartCoroutine(LoadAsync(SceneName.Main.ToString()));
        }
    }

    private void SetNextTips()
    {
        currIndex += 1;
        if (currIndex >= tipsCount)
        {
            currIndex = 1;
        }
        LTLocalization.GetText(loadText, "Loading_Tips" + currIndex, false);
    }

    IEnumerator LoadAsync(string sceneName)
    {
        Color blackColor = changeSceneMask.color;
        while(blackColor.a > 0)
        {
            blackColor.a -= Time.deltaTime * MonitorData.Instance.loadingSpeed;
            changeSceneMask.color = blackColor;
            yield return Yielders.EndOfFrame;
        }
        changeSceneMask.gameObject.SetActive(false);

        float curr = 0;
        float minTime = 2f;
        oper = SceneManager.LoadSceneAsync(sceneName);
        oper.allowSceneActivation = false;

        // With activation disabled, progress stops at 0.9, so this waits until the scene is ready
        // and two seconds have passed.
        while (oper.progress < 0.9f || curr < minTime)
        {
            curr += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        changeSceneMask.gameObject.SetActive(true);      
        while (blackColor.a < 1)
        {
            blackColor.a += Time.deltaTime * MonitorData.Instance.loadingSpeed;
            changeSceneMask.color = blackColor;
            yield return Yielders.EndOfFrame;
        }

        // The scene switches only once the mask is fully opaque.
        oper.allowSceneActivation = true;
    }
}
