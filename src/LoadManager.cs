/*
 * Fills the bar on a timer rather than real loading progress. Each step adds a random 0.03 to 0.05
 * and waits that many seconds, reaching 1 in 20 to 34 steps, about one second. Then MenuScene
 * loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadManager : MonoBehaviour
{
    [SerializeField] private Image _loadProgress;
    private float _progressTime;

    private IEnumerator Start()
    {
        float loadTime = 1f;
        while(_progressTime < loadTime)
        {
            float incTime = UnityEngine.Random.Range(0.03f, 0.05f);
            _progressTime += incTime;

            _loadProgress.fillAmount = _progressTime;

            yield return new WaitForSeconds(incTime);
        }
        SceneManager.LoadScene("MenuScene");
    }
}
