/*
 * Runs the main menu. Each frame the orthographic UI camera eases toward a zoomed edit view or the
 * start view depending on editVehicle. On mouse release a raycast finds the tapped menu object.
 * Play switches to the edit view and shows the editor controls half a second later; edit sets
 * build mode and loads scene 3. On return from the level screen with FromGame set, the splash is
 * skipped and the camera jumps straight to the edit view.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{

    public Camera UICam;
    public GameObject playButton;
    public GameObject editButton;
    public GameObject aboutButton;
    public GameObject editControls;
    public GameObject splashScreen;

    [HideInInspector]
    public bool editVehicle;
    public Vector3 editPosition;
    Vector3 startPosition;
    // Use this for initialization
    void Start()
    {
        startPosition = UICam.transform.position;
        if (PlayerPrefs.GetInt("FromGame") == 1)
        {
            splashScreen.SetActive(false);
            PlayerPrefs.SetInt("FromGame", 0);
            editVehicle = true;
            Invoke("enableEditor", 0);
            UICam.orthographicSize = 2;
            UICam.transform.position = editPosition;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (editVehicle)
        {
            // Lerping by deltaTime*4 closes a fixed share of the gap each frame, about 6.7 percent
            // at 60 frames per second.
            UICam.orthographicSize = Mathf.Lerp(UICam.orthographicSize, 2, Time.deltaTime * 4);
            UICam.transform.position = Vector3.Lerp(UICam.transform.position, editPosition, Time.deltaTime * 4);
        }
        else
        {
            UICam.orthographicSize = Mathf.Lerp(UICam.orthographicSize, 6, Time.deltaTime * 4);
            UICam.transform.position = Vector3.Lerp(UICam.transform.position, startPosition, Time.deltaTime * 4);
        }

        if (Input.GetMouseButtonUp(0))
        {
            Ray ray = UICam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100))
            {

                if (hit.collider.gameObject == playButton)
                {

                    editVehicle = true;
                    Invoke("enableEditor", 0.5f);
                }
                else if (hit.collider.gameObject == editButton)
                {

                    PlayerPrefs.SetInt("PlayOrEdit", 1);
                    Application.LoadLevel(3);
                }
                else if (hit.collider.gameObject == aboutButton)
                {

                }
            }
        }
    }

    void enableEditor()
    {
        editControls.SetActive(true);
    }
}
