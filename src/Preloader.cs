/*
 * After a one-second real-time wait, loads the "Loading" scene asynchronously, nudging the slider
 * up 0.02 per frame until the load finishes rather than following the actual load progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Preloader : MonoBehaviour
{
   public Slider slider;
   public Text progress;

   IEnumerator Start()
   {
        yield return new WaitForSecondsRealtime(1);
        StartCoroutine(LoadAsyncScene());
   }

   IEnumerator LoadAsyncScene()
   {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Loading");
        
        while (!asyncLoad.isDone)
        {
            slider.value += 0.02f;
            progress.text = ((int)(slider.value * 100f)).ToString() + "%";
            yield return null;
        }
   }
}
