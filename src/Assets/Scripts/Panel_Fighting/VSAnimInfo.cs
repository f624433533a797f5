/// <summary> 开场VS动画的数据; 精灵球状态 1 存活, 2 死亡, 3 空 </summary>
public class VSAnimInfo
{
    public string leftPlayer;
    public string rightPlayer;
    public int[] leftPokemonBall;
    public int[] rightPokemonBall;
    public string leftName;
    public string rightName;
}
