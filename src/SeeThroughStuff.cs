/*
 * Makes every mesh between this object and the target use a transparent material, finding one
 * blocker per frame. Each linecast that hits swaps the mesh's material, stores it in renderers,
 * and moves the start just past the hit. When a cast reaches the target, meshes recorded in old
 * but not found again are restored, and the next frame starts a new sweep from this object. A
 * sweep that finds n blockers takes n + 2 frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class SeeThroughStuff : MonoBehaviour {
    public Transform target;
    MeshRenderer mRenderer;
    public Material mainMaterial;
    public Material transMaterial;
    public LayerMask mask;
    public MeshRenderer[] renderers;
    public MeshRenderer[] old;
    public Text debug;
    Vector3 startPoint;
    int numberOfHits;
    bool hitting = true;

    void Update () {
        if (hitting) {
            Vector3 dir = (target.position - startPoint).normalized;
            RaycastHit hit;
            // The line ends 0.3 above the target's pivot.
            if (Physics.Linecast(startPoint, target.position + Vector3.up * 0.3f, out hit, mask)) {
                // Every collider on the mask must carry a MeshRenderer, or this reference is null.
                mRenderer = hit.collider.GetComponent<MeshRenderer>();
                if (mRenderer.sharedMaterial != transMaterial) {
                    SetTrans(mRenderer, true);
                }
                // The number of blockers found in one sweep must stay below renderers.Length.
                renderers[numberOfHits] = mRenderer;
                // Stepping 0.005 past the hit keeps the next cast from hitting the same surface
                // again.
                startPoint = hit.point + dir * 0.005f;
                dir = (target.position - startPoint).normalized;
                numberOfHits++;
            } else {
                for (int i = numberOfHits; i < renderers.Length; i++) {
                    renderers[i] = null;
                }
                // old is read as null-terminated: the first empty slot ends the check.
                foreach (MeshRenderer old1 in old) {
                    if (old1 == null) {
                        break;
                    }
                    bool toTurnOff = true;
                    foreach (MeshRenderer newR in renderers) {
                        if (old1 == newR) {
                            toTurnOff = false;
                        }
                    }
                    if (toTurnOff) {
                        SetTrans(old1, false);
                    }
                }
                hitting = false;
            }
        } else {
            // Starts a new sweep and saves this sweep's results in old for the comparison at its
            // end.
            startPoint = transform.position;
            numberOfHits = 0;
            hitting = true;
            // Indexes renderers by old's length, so old must not be longer than renderers.
            for (int i = 0; i < old.Length; i++) {
                old[i] = renderers[i];
            }
        }
    }

    void LateUpdate() {
    }

    /// <summary>
    /// Builds a list of old/new pairs, writes it to the debug text only when they differ, and
    /// copies renderers into old.
    /// </summary>
    void Debug() {
        bool same = true;
        string text = numberOfHits + ": ";
        for (int i = 0; i < old.Length; i++) {
            if (old[i] != null) {
                text += ("\n" + old[i].name + " : ");
            }
            if (renderers[i] != null) {
                text += (renderers[i].name);
            }
            if (old[i] != renderers[i]) {
                same = false;
            }
            old[i] = renderers[i];
        }
        if (!same) {
            debug.text = text;
        }
    }

    void SetTrans(MeshRenderer rend, bool on) {
        if (on) {
            rend.material = transMaterial;
        } else {
            // Restoring goes through a named coroutine, so OnDisable can stop it by name.
            StartCoroutine("OffTrans", rend);
        }
    }
    IEnumerator OffTrans(MeshRenderer rend) {
        // Waits until a later frame before setting the main material back.
        yield return new WaitForSeconds(0);
        rend.material = mainMaterial;
    }

    private void OnDisable() {
        // Stops deferred restores by name, then restores every renderer still in the list at once,
        // since no coroutine runs on a disabled object.
        StopCoroutine("OffTrans");
        for (int i = 0; i < renderers.Length; i++) {
            if (renderers[i] != null) {
                renderers[i].material = mainMaterial;
            }
            renderers[i] = null;
        }
    }
}
