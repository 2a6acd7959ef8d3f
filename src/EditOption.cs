/*
 * Three edit choices: the photo, the name, or all.
 */
using UnityEngine;

namespace Trigger
{
    public enum EditOption { PHOTO, NAME, ALL };

}
