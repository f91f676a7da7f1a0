using UnityEngine;

/// <summary>
/// The info panel of the main menu: an Appearable panel on the same object.
/// </summary>
public class InfoWindow : MonoBehaviour
{
    public void TurnItOn()
    {
        GetComponent<Appearable>().Open();
    }
}
