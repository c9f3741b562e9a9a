/*
 * Quits the application when Escape is pressed; Start does nothing.
 */
using UnityEngine;

public class DebugFunction : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        // ESC ile uygulamayı kapat
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}
