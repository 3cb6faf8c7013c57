/*
 * Spawns the dog at the origin on start and keeps its Transform in dogPrefab, which
 * DogJumpLauncher and PVPDogCameraFollow read. Pressing Fire2 reloads the active scene to restart
 * everything.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DogJumpReset : MonoBehaviour
{
    public GameObject pet;
    public Transform dogPrefab;
    public GameObject frisbee;
    public DogJumpLauncher launcher;

    void Start()
    {
        Vector3 pos = new Vector3(0f, 0f, 0f);
        GameObject temp = (GameObject)SharedUtils.Instance(pet, pos, Quaternion.identity);
        this.dogPrefab = temp.gameObject.transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Fire2"))
        {
            ResetMe();
        }
    }

    void ResetMe()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
