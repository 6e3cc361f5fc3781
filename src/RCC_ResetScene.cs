/*
 * A Unity component whose Update method, called once per frame, runs no code.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RCC_ResetScene : MonoBehaviour {

    private void Update() {

    }

}
