using UnityEngine;

public class CubeHolder : MonoBehaviour {

    private GameObject[] _cubes;
    public GameObject cubePrefab;
    public Texture2D altTexture;

    public GameObject cubeExplode;
    private int[] _indexes;

    private GameObject[]     _explosions;
    private int                 _explosionIndex;

	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// Builds 64 cubes, 32 pairs of texture IDs 0 to 31, shuffled with the given seed so every
    /// player with that seed gets the same layout.
    /// </summary>
    public void Init(int seed)
    {
        _cubes = new GameObject[64];
        _indexes = new int[64];
        _explosions = new GameObject[8];

        // Go through the whole list setting 2 at a time
        _indexes[0] = 0;
        _indexes[1] = 0;
        for (int i = 1; i < (_indexes.Length / 2); i++)
        {
            _indexes[(i * 2)] = i;
            _indexes[(i * 2) + 1] = i;
        }

        // Re-seed with the game seed to get the same results
        Random.InitState(seed);
        randomizeArray(_indexes);
        
        // Generate all the cubes
        for (int a = 0; a < _cubes.Length; a++)
        {
            _cubes[a] = SharedUtils.Instance(cubePrefab) as GameObject;
            _cubes[a].transform.parent = transform;
            _cubes[a].transform.localRotation = Quaternion.identity;
            MatchingCubeCube cube = _cubes[a].GetComponent<MatchingCubeCube>();
            cube._textureID = _indexes[a];
            cube._id = a;
        }

        // Generate set of explosions
        for (int a = 0; a < _explosions.Length; a++)
        {
            _explosions[a] = SharedUtils.Instance(cubeExplode) as GameObject;
        }

       // 4 x 4 x 4 grid
        int index = 0;
        for(int x = 0; x < 4; x++)
        {
            for (int y = 0; y < 4; y++)
            {
                for (int z = 0; z < 4; z++)
                {
                    // Centres the 4 by 4 by 4 grid on the holder: coordinates 0 to 3 become -1.5
                    // to 1.5.
                    _cubes[index].transform.localPosition = new Vector3(x - 1.5f, y - 1.5f, z - 1.5f);

                    MeshRenderer mesh = _cubes[index].transform.Find("Icon_Mesh").GetComponent<MeshRenderer>();
                    // IDs 16 and up use the alternate texture; each texture holds 16 icons.
                    if (_indexes[index] >= 16)
                    {
                        mesh.material.mainTexture = altTexture;
                    }
                    mesh.material.mainTextureOffset = getTextureOffsetFromIndex(_indexes[index]);
                    index++;
                }
            }

        }

        // Set a default 3D rotation
        transform.Rotate(-16 , 49, -16, Space.Self);
    }

    // Update is called once per frame
    void Update () {
	
	}

    // 4 x 4 grid
    // 2/8 types each - 0 to 3 in x and 0 to 3 in y
   
    Vector2 getTextureOffsetFromIndex(int index)
    {
        // ID 22 maps to 6, giving an offset of (0.25, 0.5).
        if (index >= 16) index -= 16;
        return new Vector2((int)(index / 4f) * 0.25f, (index%4) * 0.25f);
    }

    /// <summary>
    /// Swaps each element with a random one from its own position to the last, so every slot
    /// is chosen evenly.
    /// </summary>
    int[] randomizeArray(int[] array)
    {
        int last = array.Length - 1;
        for (int i = 0; i < last; i++)
        {
            int target = Random.Range(i, array.Length);

            int temp = array[i];
            array[i] = array[target];
            array[target] = temp;
        }

        return array;
    }

    // Remove cube with this id
    // we remove all matching cubes based on index
    // Also show eruption effect
    public int removeMatch(int id)
    {
        MatchingCubeCube matched = null;
        for (int i = 0; i < _cubes.Length; i++)
        {
            // Look for cube
            if (_cubes[i])
            {
                MatchingCubeCube cube = _cubes[i].GetComponent<MatchingCubeCube>();
                if (cube._textureID == id)
                {
                    // First or second one?
                    if (matched)
                    {
                        int explodeIndex = _explosionIndex % _explosions.Length;

                        // Show eruption fx on both cubes 
                        _explosions[explodeIndex].transform.parent = transform;
                        _explosions[explodeIndex].transform.localPosition = matched.transform.localPosition;
                        // Deactivating then activating restarts the effect even if this pooled
                        // explosion is still showing.
                        _explosions[explodeIndex].SetActive(false);
                        _explosions[explodeIndex].SetActive(true);
                        explodeIndex = (explodeIndex + 1) % _explosions.Length;
                        _explosions[explodeIndex].transform.parent = transform;
                        _explosions[explodeIndex].transform.localPosition = cube.transform.localPosition;
                        _explosions[explodeIndex].SetActive(false);
                        _explosions[explodeIndex].SetActive(true);
                        _explosionIndex += 2;


                        // Remove both cubes
                        Destroy(matched.transform.gameObject);
                        Destroy(cube.transform.gameObject);
                       

                        return 1;
                    }
                    else
                    {
                        matched = cube;
                    }
                }
            }
        }
        return 0;
    }

    // Cube has been selected
    // Show simple marker
    public MatchingCubeCube highlightSelection(int id, bool localPlayer)
    {
        for(int i =0; i < _cubes.Length; i++)
        {
            if(_cubes[i])
            {
                MatchingCubeCube cube = _cubes[i].GetComponent<MatchingCubeCube>();
                if(cube._id == id)
                {
                    cube.Highlight(localPlayer, false);
                    return cube;
                }
            }
        }
        return null;
    }


}
