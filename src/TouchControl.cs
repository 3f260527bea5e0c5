using UnityEngine;

public class TouchControl : MonoBehaviour
{
    Vector3 lastTouch;

    void Update()
    {
        var delta = (Input.mousePosition - lastTouch) * (2 * Camera.main.orthographicSize / Screen.height);
        lastTouch = Input.mousePosition;
        var game = GameControl.Instance;
        if (game == null || game.fbx == null || game.fbx.fbx != transform || game.GameState != GameState.Start || !GamePanel.Instance.IsRunning)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            GamePanel.Instance.HideNewbieHand();
        }
        else if (Input.GetMouseButton(0))
        {
            // 手指移动的像素换算为世界坐标，球在盘面上移动
            var move = new Vector3(delta.x, 0, delta.y);
            game.fbx.ball.transform.position += move;
            foreach (var ball in game.fbx.helpBalls)
            {
                ball.transform.position += move;
            }
        }
    }
}
