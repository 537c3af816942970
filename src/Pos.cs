/// <summary>
/// Stores a grid cell as column x, row y and row-major index. For example, with xSize 4, (1,2) and
/// index 9 describe the same cell.
/// </summary>
public class Pos
{
    public int x;
    public int y;
    public int index;

    public Pos(int initX, int initY, int xSize)
    {
        x = initX;
        y = initY;
        index = y * xSize + x;
    }

    public Pos(int initIndex, int xSize)
    {
        index = initIndex;
        x = index % xSize;
        y = index / xSize;
    }

    static public int xyToIndex(int x,int y,int xSize)
    {
        return y * xSize + x;
    }
}
