using UnityEngine;
using UnityEngine.Networking;

namespace Trigger
{
    public enum EditOption { PHOTO, NAME, ALL };

}
