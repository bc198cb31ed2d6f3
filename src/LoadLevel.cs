/*
 * Builds, loads and saves a square grid of track pieces. A level is stored in PlayerPrefs as
 * Base64 of a BinaryFormatter-serialized Level, under Level plus CurrentLevel for local slots or
 * tempLevel for a downloaded one. UnSerialize and UnSerializeTemp decode it into thisLevel, then
 * LoadTheLevel spawns one piece per cell from the LevelEditor prefab arrays; an empty string goes
 * to CreateNew instead. Cells sit in one flat array of gridSize*gridSize entries, gridSize per
 * row.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

/// <summary>
/// Per base piece, the modifier prefabs that LevelPiece.modifier indexes.
/// </summary>
[System.Serializable]
public class Modifier
{
    public GameObject[] modifiers;
}

public class LoadLevel : MonoBehaviour
{
    public LevelEditor editor;
    public int gridSize;
    public float tileSize;
    /// <summary>
    /// The string last read from PlayerPrefs; SaveLevel does not update it.
    /// </summary>
    public string data;

    public Level thisLevel = new Level();

    public Restart placer;

    public string UID;

    void Start()
    {
        // Set before the first BinaryFormatter call in this component.
        System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        // Build mode always starts from the local slot, never the downloaded level.
        if (PlayerPrefs.GetInt("PlayOrEdit") == 1)
        {
            PlayerPrefs.SetInt("UseTemp", 0);
        }
        thisLevel.levelPieces = new LevelPiece[gridSize * gridSize];
        if (PlayerPrefs.GetInt("UseTemp") == 0)
            UnSerialize();
        else
        {
            UnSerializeTemp();
        }
       

    }

    public void LoadTheLevel()
    {
        // UID starts as the creator and gains each cell's index, base piece, modifier, rotation,
        // height and scale; cell 5 with piece 2, modifier -1, rotation 90, height 0.5, scale 1
        // appends 52-1900.51.
        UID = thisLevel.creator;
        // Pieces from the previous level are removed by tag before new ones spawn.
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("TrackPieces"))
        {
            Destroy(go);
        }
       
        if (editor.worldTypes.Length > 0)
        {
            foreach (GameObject go in editor.worldTypes)
            {
                go.SetActive(false);
            }

            editor.worldTypes[thisLevel.worldType].SetActive(true);
        }
        int temp = 0;
        // Row i maps to x = -i*tileSize and column j to z = -j*tileSize, with height as y;
        // tileSize 2, i=1, j=3 places the piece at (-2, height, -6).
        for (int i = 0; i < gridSize; i++)
        {
            for (int j = 0; j < gridSize; j++)
            {
                int pieceType = thisLevel.levelPieces[temp].basePiece;
                int modType = thisLevel.levelPieces[temp].modifier; // the number of the modifier to use on the piece, or -1 for no modifier
                int rotation = thisLevel.levelPieces[temp].rotation;
                float height = thisLevel.levelPieces[temp].height;
                float modXScale = thisLevel.levelPieces[temp].scale;

                UID += string.Empty + temp + pieceType + modType + rotation + height + modXScale;

                GameObject curPiece = Instantiate(editor.basePieces[pieceType], new Vector3(-i * tileSize, height, -j * tileSize), Quaternion.Euler(-90, 0, rotation));
                PieceInfo info = curPiece.GetComponent<PieceInfo>();
                // The modifier is a child at the same pose, with its local z scale replaced by the
                // stored scale.
                if (modType > -1 && editor.modifierPieces[pieceType].modifiers.Length > 0)
                {
                    GameObject curMod = Instantiate(editor.modifierPieces[pieceType].modifiers[modType], new Vector3(-i * tileSize, height, -j * tileSize), Quaternion.Euler(-90, 0, rotation));
                    curMod.transform.parent = curPiece.transform;
                    info.mod = curMod;
                    Vector3 originalScale = curMod.transform.localScale;
                    curMod.transform.localScale = new Vector3(originalScale.x, originalScale.y, modXScale);
                }
                //Special case for the checkpoint, border, and race start. Make them look nice by filling in the gaps.
                if (thisLevel.levelPieces[CheckI(j > 0 ? temp - 1 : temp)].height < height || thisLevel.levelPieces[CheckI(j < gridSize - 1 ? temp + 1 : temp)].height < height || thisLevel.levelPieces[CheckI(temp - gridSize)].height < height || thisLevel.levelPieces[CheckI(temp + gridSize)].height < height || Application.loadedLevel == 1 || Application.loadedLevel == 3 || curPiece.GetComponent<ReplaceHeightPiece>())
                {
                    // Reached when any of the four neighbours is lower, when scene 1 or 3 is
                    // loaded, or when the piece has ReplaceHeightPiece. Row-end checks fall back
                    // to the cell itself, so they never read the next row.
                    GameObject heightRect = Instantiate(editor.heightPiece, Vector3.zero, Quaternion.Euler(Vector3.right * 270));
                    heightRect.transform.parent = curPiece.transform;
                    heightRect.transform.localPosition = Vector3.zero;
                    info.heightExtender = heightRect;
                }
                if (thisLevel.levelPieces[temp].isCheckpoint)
                {
                    GameObject checkpoint = Instantiate(editor.checkpointObject, Vector3.zero, Quaternion.Euler(Vector3.right * 270));
                    checkpoint.transform.parent = curPiece.transform;
                    checkpoint.transform.localPosition = Vector3.zero;
                    checkpoint.transform.localEulerAngles = Vector3.zero;
                }
                info.pieceType = pieceType;
                info.number = temp;
                info.modType = modType;
                temp++;
            }
        }
        if (placer != null)
            placer.OnClick();
    }

    /// <summary>
    /// Clamps a neighbour index into the array, so cells past the first or last row resolve to cell
    /// 0 or the last cell; with gridSize 10, 3 - 10 = -7 becomes 0.
    /// </summary>
    int CheckI(int i)
    {
        i = Mathf.Clamp(i, 0, gridSize * gridSize - 1);
        return i;
    }

    /// <summary>
    /// Fills the grid with base piece 0 at height 0, no modifier and a height box on each cell,
    /// then clears the title and sets the creator to the current user; PlayerPrefs is not written.
    /// </summary>
    public void CreateNew()
    {
        //Delete all track pieces
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("TrackPieces"))
        {
            Destroy(go);
        }
        thisLevel.levelPieces = new LevelPiece[gridSize * gridSize];

        int temp = 0;
        for (int i = 0; i < gridSize; i++)
        {
            for (int j = 0; j < gridSize; j++)
            {
                GameObject curPiece = Instantiate(editor.basePieces[0], new Vector3(-i * tileSize, 0, -j * tileSize), Quaternion.Euler(-90, 0, 0));
                PieceInfo info = curPiece.GetComponent<PieceInfo>();
                info.number = temp;
                info.modType = -1;

                thisLevel.levelPieces[temp] = new LevelPiece();
                thisLevel.levelPieces[temp].modifier = -1;

                //Make a height indication box
                GameObject heightRect = Instantiate(editor.heightPiece, Vector3.zero, Quaternion.Euler(Vector3.right * 270));
                heightRect.transform.parent = curPiece.transform;
                heightRect.transform.localPosition = Vector3.zero;
                info.heightExtender = heightRect;

                temp++;
            }
        }
        thisLevel.title = string.Empty;
        thisLevel.creator = PlayerPrefs.GetString("UserName");
    }


    //Unserialize the level data
    public void UnSerialize()
    {
        data = PlayerPrefs.GetString("Level" + PlayerPrefs.GetInt("CurrentLevel"));


        if (data != string.Empty)
        {
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream id = new MemoryStream(System.Convert.FromBase64String(data));
            thisLevel = (Level)bf.Deserialize(id);
            LoadTheLevel();
        }
        else
        {
            CreateNew();
        }
    }
    public void UnSerializeTemp()
    {
        data = PlayerPrefs.GetString("tempLevel");
        // Marks that the shown level is the downloaded one, for LevelSelection to read.
        PlayerPrefs.SetInt("UseTemp", 1);


        if (data != string.Empty)
        {
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream id = new MemoryStream(System.Convert.FromBase64String(data));
            thisLevel = (Level)bf.Deserialize(id);
            LoadTheLevel();
        }
        else
        {
            CreateNew();
        }
    }

    //Serialize the level data
    public void SaveLevel()
    {
        // The saved creator is always the current user, even for a level first made by someone
        // else.
        thisLevel.creator = PlayerPrefs.GetString("UserName");

        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream newStream = new MemoryStream();
        bf.Serialize(newStream, thisLevel);
        PlayerPrefs.SetString("Level" + PlayerPrefs.GetInt("CurrentLevel"), System.Convert.ToBase64String(newStream.GetBuffer()));
         print("Level" + PlayerPrefs.GetInt("CurrentLevel") + " Saved");


    }
}
