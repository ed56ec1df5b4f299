// Stand-in for Photon (PUN classic networking): Photon.PUNMonoBehaviour, the PhotonView component
// (isMine is plain settable state; nothing is networked) and the CloudRegionCode/CloudRegionFlag
// enums (the flags have no "none": no region is the zero flag).
using System;
using UnityEngine;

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
    us = 1,
    asia = 2,
    jp = 3,
    none = 4,
    au = 5,
    usw = 6,
    sa = 7,
    cae = 8,
    kr = 9,
    @in = 10,
    ru = 11,
    rue = 12,
}

[Flags]
public enum CloudRegionFlag
{
    eu = 1 << 0,
    us = 1 << 1,
    asia = 1 << 2,
    jp = 1 << 3,
    au = 1 << 4,
    usw = 1 << 5,
    sa = 1 << 6,
    cae = 1 << 7,
    kr = 1 << 8,
    @in = 1 << 9,
    ru = 1 << 10,
    rue = 1 << 11,
}
