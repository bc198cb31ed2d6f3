/*
 * Rebuilds a piece's height extender. For a non-bridge piece, it replaces info.heightExtender once
 * with a replacementExtension copy at the same pose, parent and scale, then disables itself. For a
 * bridge piece above ground, it pins the extender to y = 0 and stretches a bridgePiece along z by
 * the piece's height. For a keepBase piece below ground, it places an extender and the bridgePiece
 * one unit under the piece, and shows flatPiece only at exactly y = 0. It refreshes every frame
 * only while scene index 1 is loaded.
 */
using UnityEngine;

public class ReplaceHeightPiece : MonoBehaviour {

    public GameObject replacementExtension;
    public GameObject flatPiece;
    public bool bridge;
    public bool keepBase;
    private GameObject bridgePiece;
    public LevelEditor editor;
    public PieceInfo info;

	void Start () {
        // The first refresh runs 0.1 s after Start. Outside scene 1 it is also the only one, since
        // UpdatePiece disables the component at its end.
        Invoke("UpdatePiece", 0.1f);
	}
    void Update() {
        if(Application.loadedLevel == 1) {
            UpdatePiece();
        } 
    }
    void UpdatePiece() {
        if (bridge) {
            if (keepBase) {
            } else {
                // A bridge without keepBase that drops below ground loses its bridgePiece.
                if (transform.position.y < 0) {
                    if (bridgePiece != null) {
                        Destroy(bridgePiece);
                    }
                }
            }
        }

        if (bridge && transform.position.y > 0 && info.heightExtender != null) {
            Vector3 pos = info.heightExtender.transform.position;
            info.heightExtender.transform.position = new Vector3(pos.x, 0, pos.z);
            if (bridgePiece == null) {
                bridgePiece = Instantiate(replacementExtension, info.heightExtender.transform.position, transform.rotation);
            }
            bridgePiece.transform.position = info.heightExtender.transform.position;
            bridgePiece.transform.parent = info.heightExtender.transform.parent;
            // The bridgePiece's z-scale equals the piece height: a piece at y = 3 gets a bridge
            // scaled 3 starting from the extender at y = 0.
            bridgePiece.transform.localScale = new Vector3(1, 1, transform.position.y);
        } else if (!bridge && info.heightExtender != null) {
            // Only runs once, because the component disables itself right after the swap.
            GameObject newExtension = Instantiate(replacementExtension, info.heightExtender.transform.position, info.heightExtender.transform.rotation);
            newExtension.transform.parent = info.heightExtender.transform.parent;
            newExtension.transform.localScale = info.heightExtender.transform.localScale;
            Destroy(info.heightExtender);
            info.heightExtender = newExtension;
            this.enabled = false;
        }

        if (keepBase) {
            if (transform.position.y < 0) { 
                if (info.heightExtender == null) {
                    // A missing extender is created one unit below the piece and parented to the
                    // piece info.
                    GameObject newExtension = Instantiate(replacementExtension, transform.position - Vector3.up, transform.rotation);
                    info.heightExtender = newExtension;
                    newExtension.transform.parent = info.transform;
                    newExtension.transform.localScale = Vector3.one;
                }
                Vector3 pos = info.heightExtender.transform.position;
                // The extender follows the piece height minus one: a piece at y = -2 puts it at y
                // = -3.
                info.heightExtender.transform.position = new Vector3(pos.x, transform.position.y - 1, pos.z);
                if (bridgePiece == null) {
                    bridgePiece = Instantiate(replacementExtension, info.heightExtender.transform.position, transform.rotation);
                }
                bridgePiece.transform.position = info.heightExtender.transform.position;
                bridgePiece.transform.parent = info.heightExtender.transform.parent;
            }
        }
        if (keepBase) {
            // Uses exact float equality, so flatPiece shows only when the height is exactly zero.
            if (transform.position.y == 0) {
                flatPiece.SetActive(true);
            } else {
                flatPiece.SetActive(false);
            }
        }
        if (Application.loadedLevel != 1) {
            this.enabled = false;
        }
    }
}
