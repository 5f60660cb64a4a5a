/*
 * Converts between a 639 by 1136 design space and screen pixels. The design is scaled uniformly to
 * fit the screen and centred on the axis that has room left. Screen-to-design mirrors
 * design-to-screen for the current screen size, and sizes are scaled by the same fit factor.
 */
using UnityEngine;
using System;

// 単位変換ユーティリティクラス
public class CPositionConvert
{
    //=====================================================
    // 定数定義

    // スクリーンサイズ 横
    public const int SCREEN_W = 639;

    // スクリーンサイズ 縦
    public const int SCREEN_H = 1136;




    //=====================================================
    // 公開処理

    //-----------------------------------------------------
    // ワールド座標をスクリーン座標に変換
    public static Vector2 PosWorldToScreen( float x, float y, float scrW = -1, float scrH = -1 )
    {
        var screenW = (float)Screen.width;
        var screenH = (float)Screen.height;
        // A value of -1 means the actual screen size is used.
        if( scrW != -1 )
        {
            screenW = scrW;
        }
        if( scrH != -1 )
        {
            screenH = scrH;
        }

        //戻り値格納用
        var tmp = new Vector2(x, y);

        // 画面アスペクト比
        var screen_aspect_h = (float)screenH / (float)screenW;
        var screen_aspect_w = (float)screenW / (float)screenH;

        // H方向に余る場合
        var screen_aspect_h_size = screen_aspect_h * SCREEN_W;
       
        // W方向に余る場合
        var screen_aspect_w_size = (float)screen_aspect_w * SCREEN_H;

        // 値の変換
        var scaleW = (float)screenW / SCREEN_W;
        var scaleH = (float)screenH / SCREEN_H;

        var minScaleRate = Math.Min(scaleW, scaleH);


        // This branch runs when the screen is relatively wider than the design: height fits and x
        // is centred. For a 1536x2048 screen the visible design width is 852, so x 319.5 maps to
        // 768 (the centre), x 0 to 192, and y 1136 to 2048.
        if(screen_aspect_h_size < SCREEN_H)
        {
            float move_x = tmp.x - (SCREEN_W / 2f);
            tmp.x = move_x + (screen_aspect_w_size / 2f);

            tmp.x /= screen_aspect_w_size;
            tmp.x *= screenW;

            tmp.y /= SCREEN_H;
            tmp.y *= screenH;
        }
        else
        {
            // Otherwise width fits, and y is centred within screen_aspect_h_size design units.
            float move_y = tmp.y - (SCREEN_H / 2f);
            tmp.y = move_y + (screen_aspect_h_size / 2f);

            tmp.y /= screen_aspect_h_size;
            tmp.y *= screenH;

            tmp.x /= SCREEN_W;
            tmp.x *= screenW;

        }

        return tmp;
    }

    //-----------------------------------------------------
    // ワールド座標をスクリーン座標に変換
    public static Vector2 SizeWorldToScreen( float w, float h, float scrW = -1, float scrH = -1 )
    {
        var screenW = (float)Screen.width;
        var screenH = (float)Screen.height;
        if( scrW != -1 )
        {
            screenW = scrW;
        }
        if( scrH != -1 )
        {
            screenH = scrH;
        }

        Vector2 tmp;

        var scaleW = (float)screenW / SCREEN_W;
        var scaleH = (float)screenH / SCREEN_H;

        var minScaleRate = Math.Min(scaleW, scaleH);

        // Uses the smaller scale so sizes match the fitted design, then truncates to whole pixels.
        // On a 1536x2048 screen the scale is about 1.803, so 100 becomes 180.
        tmp.x = (int)(w * minScaleRate);
        tmp.y = (int)(h * minScaleRate);

        return tmp;
    }

    //-----------------------------------------------------
    // スクリーン座標をワールド座標に変換
    public static Vector2 PosScreenToWorld( float x, float y )
    {
        Vector2 tmp = new Vector2(x, y);

        var screenW = (float)Screen.width;
        var screenH = (float)Screen.height;

        // 画面アスペクト比
        var screen_aspect_h = screenH / screenW;
        var screen_aspect_w = screenW / screenH;

        // H方向に余る場合
        var screen_aspect_h_size = screen_aspect_h * SCREEN_W;

        // W方向に余る場合
        var screen_aspect_w_size = screen_aspect_w * SCREEN_H;

        // This is the inverse of PosWorldToScreen for the actual screen size. In the 1536x2048
        // example, x 768 returns to 319.5 and x 192 to 0.
        if(screen_aspect_h_size < SCREEN_H)
        {
            // スケールを取る
            tmp.x /= screenW;
            tmp.x *= screen_aspect_w_size;

            // 変換
            tmp.x -= screen_aspect_w_size / 2f;
            tmp.x += SCREEN_W / 2f;

            tmp.y /= screenH;
            tmp.y *= SCREEN_H;
        }
        else
        {
            // スケールを取る
            tmp.y /= screenH;
            tmp.y *= screen_aspect_h_size;

            // 変換
            tmp.y -= screen_aspect_h_size / 2f;
            tmp.y += SCREEN_H / 2f;

            tmp.x /= screenW;
            tmp.x *= SCREEN_W;
        }

        return tmp;
    }
}
