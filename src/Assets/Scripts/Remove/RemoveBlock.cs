/*
 * One tile of the match game. It tweens to the grid position for its row and column, shows the
 * sprite for its type, and turns a drag into a swap request to RemoveGame. On Dispose it plays its
 * scale tween and destroys itself a quarter second later.
 */
using UnityEngine;
using System.Collections;

public class RemoveBlock : MonoBehaviour {

    [HideInInspector]
    public int row;
    [HideInInspector]
    public int column;
    [HideInInspector]
    public int blockType;
    [HideInInspector]
    public const int offx = 102;
    [HideInInspector]
    public const int offy = 105;

    UISprite sprite;
    TweenPosition tp;
    TweenScale ts;      

	void Awake(){
        tp = GetComponent<TweenPosition>();
        ts = GetComponent<TweenScale>();
        sprite = transform.GetComponent<UISprite>();
        UIEventListener.Get(gameObject).onDrag = Drag;
    }   

    public void UpdatePos( int _row, int _column ){
        row = _row;
        column = _column;
        Vector3 from = transform.localPosition;
        // Cells are spaced by offx and offy. For example, row 2, column 3 moves to (306, 210), so
        // row 0 is the lowest row.
        Vector3 to = new Vector3(column * RemoveBlock.offx, row * RemoveBlock.offy, 0);
        tp.from = from;
        tp.to = to;
        tp.ResetToBeginning();
        tp.PlayForward();
    }

    public void RandomType( int btype ){
        blockType = btype;
        sprite.spriteName = RemoveGame.Instance.spriteNameList[blockType];
    }

    void Drag( GameObject go, Vector2 v2 ){
        // canDrag works as a lock. The first drag clears it, and RemoveGame sets it back once the
        // move settles, so drags during animation are dropped.
        if( RemoveGame.Instance.canDrag == false ) 
            return;
        RemoveGame.Instance.canDrag = false;
        RemoveGame.Instance.SwitchBlock( this, v2 );
    }

    public void Dispose(){
        ts.ResetToBeginning();
        ts.PlayForward();
        StartCoroutine(DeltaDestroy());
    }

    IEnumerator DeltaDestroy(){
        // Destroy is delayed 0.25 s so the scale tween started in Dispose can play first.
        yield return new WaitForSeconds(0.25f);
        Destroy( this.gameObject );
    }
}
