/*
 * Moves four main-menu character transforms between a "closed" and an "opened" anchor transform
 * each. Awake stores the component in a static Instance so other code can reach it. StartAnimation
 * slides every character to its opened anchor via SmoothMove over GameConstants.MovePanelTime
 * after startDelay. ResetPositions and SetToOpened instead snap them straight to the closed or
 * opened anchors, so calling ResetPositions first makes the slide start from the closed spots.
 */
using UnityEngine;

public class MainMenuPlayersAnimation : MonoBehaviour
{
    public static MainMenuPlayersAnimation Instance;

    public Transform climber;
    public Transform climberOpenedPosition;
    public Transform climberClosedPosition;

    public Transform ninja;
    public Transform ninjaOpenedPosition;
    public Transform ninjaClosedPosition;

    public Transform builder;
    public Transform builderOpenedPosition;
    public Transform builderClosedPosition;

    public Transform nobody;
    public Transform nobodyOpenedPosition;
    public Transform nobodyClosedPosition;

    /// <summary>
    /// Read once when the component is created, so later changes to MainMenu.animationsStartDelay
    /// do not reach this field.
    /// </summary>
    private float startDelay = MainMenu.animationsStartDelay;
    private void Awake()
    {
        // If several of these components exist, the last one to run Awake is the one left in
        // Instance.
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
      
    }
    // Update is called once per frame
    void Update()
    {

    }

    public void StartAnimation()
    {
        climber.SmoothMove( climberOpenedPosition, GameConstants.MovePanelTime, startDelay:startDelay);
        ninja.SmoothMove( ninjaOpenedPosition, GameConstants.MovePanelTime, startDelay: startDelay );
        builder.SmoothMove( builderOpenedPosition, GameConstants.MovePanelTime, startDelay: startDelay );
        nobody.SmoothMove( nobodyOpenedPosition, GameConstants.MovePanelTime, startDelay: startDelay );
    }
  
    public void ResetPositions()
    {
        climber.position = climberClosedPosition.position;
        ninja.position = ninjaClosedPosition.position;
        builder.position = builderClosedPosition.position;
        nobody.position = nobodyClosedPosition.position;
    }
   public void SetToOpened()
    {
        // Returns without moving anything when climber is unassigned or its object was destroyed,
        // both of which Unity's == null reports.
        if(climber == null)
        {
            return;
        }
        climber.position = climberOpenedPosition.position;
        ninja.position = ninjaOpenedPosition.position;
        builder.position = builderOpenedPosition.position;
        nobody.position = nobodyOpenedPosition.position;
    }
}
