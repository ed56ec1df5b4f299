// Stand-in for Photon (PUN classic networking): Photon.PUNMonoBehaviour, the PhotonView component
// (isMine is plain settable state; nothing is networked) and the CloudRegionCode/CloudRegionFlag
// enums (the flags have no "none": no region is the zero flag).
using System;

namespace Photon
{
    public partial class PUNMonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

public partial class PhotonView : UnityEngine.MonoBehaviour
{
    public bool isMine;
}

public enum CloudRegionCode
{
    eu = 0,
    jp = 3,
    none = 4,
}

[Flags]
public enum CloudRegionFlag
{
    us = 1 << 1,
}
