using UnityEngine;

public class UGUIDrag : MonoBehaviour
{
}
