using UnityEngine;
using Solralin;
using UnityEngine.UI;

public class UIPrizeWheel : MonoBehaviour
{
}
