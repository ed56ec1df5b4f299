/*
 * For the locally owned PhotonView, keeps a marker object floating Offset units above this object;
 * for any other owner, removes it.
 */
using UnityEngine;
using Photon;

[RequireComponent(typeof(PhotonView))]
public class HighlightOwnedGameObj : PUNMonoBehaviour {
    public float Offset = 0.5f;
    public GameObject PointerPrefab;

    private Transform markerTransform;

    // Update is called once per frame
    void Update() {
        if (this.photonView.isMine) {
            // The marker is created the first time ownership is seen and parented to this object.
            if (this.markerTransform == null) {
                GameObject markerGO = (GameObject)Instantiate(this.PointerPrefab);
                markerGO.transform.parent = this.gameObject.transform;
                this.markerTransform = markerGO.transform;
            }


            Vector3 tr = this.gameObject.transform.position;
            this.markerTransform.position = new Vector3(tr.x, tr.y + this.Offset, tr.z);
            // Resetting the rotation every frame keeps the marker upright even if the parent
            // turns.
            this.markerTransform.rotation = Quaternion.identity;
        } else {
            // Ownership can change at runtime, so the marker is destroyed when this client no
            // longer owns the view.
            if (this.markerTransform != null) {
                Destroy(this.markerTransform.gameObject);
                this.markerTransform = null;
            }
        }
    }
}
