/*
 * A menu button for one army. It shows the army icon and localized name and, when a rank matches
 * the army's average rank, a medal near the bottom edge. Initialize must run first: it sets the
 * icon, the medal and the label, then places them using the button and medal sizes. Each frame, a
 * click on an enabled button passes the army to the stored callback.
 */
using UnityEngine;

internal class ArmyButtonBehaviour : ButtonBehaviour
{
    private ArmyButtonClickCallback clickCallback = null;
    
    [SerializeField] private SpriteBehaviour rank = null;
    [SerializeField] private Material disabledMaterial = null;
    
    private Bravelio.Entities.Armies.ArmyInfo army = null;

    private float medal_width;
    private float medal_height;

    private Vector3 medalPos;

    private readonly Vector3 RANK_POS = new Vector3( 0, 0, 0 );
    private readonly Vector3 BACK_POS = new Vector3( 0, 0, 1 );

    public void Initialize( Bravelio.Entities.Armies.ArmyInfo inArmy, ArmyButtonClickCallback inCallback )
    {
        army = inArmy;
        clickCallback = inCallback;
        
        if( !isEnabled )
        {
            // Done before setupBack, so the back sprite already has the disabled material when the
            // icon is set up.
            back.Material = disabledMaterial;
        }
        
        setupBack( "images/menus", army.IconSrc, BACK_POS );
        
        setupRank();
        setupLabel();

        float widthScale;
        float heightScale;
        tuneUpSize( out widthScale, out heightScale );

        labelPos = new Vector3( 0, -button_height/2, 0 );
        // Needs the medal size from setupRank. With a 120x90 button and a 30x30 medal this gives
        // (40, -30, -1): the medal's bottom lines up with the button's bottom, at a lower z than
        // the back.
        medalPos = new Vector3( button_width/2 - 2 * medal_width/3, -( button_height-medal_height)/2, -1 );

        updateLabelPosition();
        updateRankPosition();
    }

    private void setupRank()
    {
        if( army != null )
        {
            Bravelio.Entities.Ranks.RankInfo rankInfo = Bravelio.Entities.Ranks.Ranks.GetRank( army.GetAverageRank() );
            
            if( rankInfo != null )
            {
                Rect rect = setTexture( rank, "images/menus", rankInfo.Medal, RANK_POS );
                medal_width = rect.width;
                medal_height = rect.height;
            }
            else
            {
                // With no matching rank, the medal component is destroyed and the medal size stays
                // 0.
                Destroy( rank );
            }
        }
	}

    protected override void setupLabel()
    {
        if( army != null )
        {
            setupLabel( TextAlignment.Center, TextAnchor.UpperCenter );
            label.Text = Bravelio.Utils.Localizer.Localize( army.Name );
        }
    }

    protected void updateRankPosition()
    {
        if( rank != null )
        {
            rank.transform.localPosition = medalPos;
        }
    }

    private void Update() 
    {
		if( isEnabled && isClicked() && clickCallback != null )
		{
			clickCallback( army );
        }
    }

    private void OnDestroy()
    {
    	dispose();
    	
    	army = null;
    	clickCallback = null;
    	rank = null;
    }
}
