using System;
using UnityEngine;

public class SpriteDrag : MonoBehaviour
{
    public Transform dragTarget;

    public event Action<SpriteDrag> OnDragAction;
}
