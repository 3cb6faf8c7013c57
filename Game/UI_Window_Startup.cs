/*
 * Startup window that destroys its own GameObject timeToDestroy seconds after MStart, timed by a
 * coroutine run on GCR rather than on itself.
 */
using System.Collections;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_Startup : AJPWWindow
{
    public float timeToDestroy;

    public override void MStart()
    {
        base.MStart();
        GCR.instance.StartCoroutine(DestroyWindow());
    }

    private IEnumerator DestroyWindow()
    {
        yield return new WaitForSeconds(timeToDestroy);
        Destroy(gameObject);
    }
}
