/*
 * Routes a comment-module server response by its area code to a handler, which uses the command
 * code to choose a success or failure message and passes that text to ShowTips.
 */
using UnityEngine;

public class CommentDispatch : MonoBehaviour {

    //----------------------------------------------------comment------------------------------------------

    public void dispatch_response(MsgFormart msgFormart)
    {
        // Only area 1 (adding a comment) has a handler; any other area reaches the default case
        // and has no effect.
        int area = msgFormart.GetArea();

        switch (area)
        {
            case 1://添加留言

                CommentAddResponse(msgFormart);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 提交留言的业务处理
    /// </summary>
    /// <param name="msgFormart"></param>
    void CommentAddResponse(MsgFormart msgFormart) {
        // Command 1 means the comment was accepted; every other command value is treated as a
        // failure.
        if (msgFormart.GetCommand() == 1)
        {
            //留言提交成功
            CommentAddSuccess(msgFormart);
        }
        else
        {
            //留言提交失败
            CommentAddFailed();
        }
    }

    /// <summary>
    /// 留言提交成功
    /// </summary>
    void CommentAddSuccess(MsgFormart msgFormart) {
        ShowTips("留言添加成功,感謝您的留言!");
    }

    void CommentAddFailed() {
        ShowTips("留言失敗,請稍後再試,謝謝!");
    }

    void ShowTips(string msg) {

    }
}
