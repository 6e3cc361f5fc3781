/*
 * Loads GameScene in the background and copies the load progress into the bar image's fill each
 * frame until loading finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadGameManager : MonoBehaviour
{
    [SerializeField] private Image _loadProgress;
    private float _progressTime;

    private IEnumerator Start()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync("GameScene");
        while(!async.isDone)
        {
            _loadProgress.fillAmount = async.progress;

            yield return null;
        }
    }
}
