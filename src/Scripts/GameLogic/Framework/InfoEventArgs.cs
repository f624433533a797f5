using System;

// The data an EventManager event carries.
public class InfoEventArgs : EventArgs
{
    public object[] datas;

    public InfoEventArgs(object[] datas)
    {
        this.datas = datas;
    }
}
