/*
 * ExecuteInEditMode makes Unity run its callbacks in edit mode too; there are none.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TestSwitchAsset : MonoBehaviour
{

}
