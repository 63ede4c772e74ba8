/*
 * Turns a point by three axis rotations in a fixed order and returns the rotated coordinates
 * rounded to two decimals. Each of the three methods chains the same per-axis formulas, varying
 * only the order of axes, so the same angles can give different results per method.
 */
using System;

namespace TORVORO.OIS
{
    public static class TranslationbyCompensationAngle
    {
        /// <summary>
        /// 依據順序【X → Z → Y】傾斜，座標對應表
        /// 請先轉換角度至弧度再計算
        /// </summary>
        public static double[] OffectCompensateRotationXZY(double old_x, double old_y, double old_z, double radiansX, double radiansY, double radiansZ)
        {
            // Each stage feeds its outputs into the next, so the order of stages decides the
            // result.
            double[] offset_xyz = new double[3];

            // Rotation about X leaves x and turns (y,z): y' = y·cos − z·sin, z' = y·sin + z·cos.
            var new_x = old_x;
            var new_y = Math.Cos(radiansX) * old_y - Math.Sin(radiansX) * old_z;
            var new_z = Math.Sin(radiansX) * old_y + Math.Cos(radiansX) * old_z;

            // Rotation about Z leaves z and turns (x,y): x' = x·cos − y·sin, y' = x·sin + y·cos.
            var new_x1 = (Math.Cos(radiansZ) * new_x - Math.Sin(radiansZ) * new_y);
            var new_y1 = (Math.Sin(radiansZ) * new_x + Math.Cos(radiansZ) * new_y);
            var new_z1 = new_z;


            // Rotation about Y leaves y and turns (x,z): x' = x·cos + z·sin, z' = z·cos − x·sin.
            var new_x2 = Math.Cos(radiansY) * new_x1 + Math.Sin(radiansY) * new_z1;
            var new_y2 = new_y1;
            var new_z2 = Math.Cos(radiansY) * new_z1 - Math.Sin(radiansY) * new_x1;

            // Rounding also removes floating noise: rotating (0,1,0) by π/2 about X gives y =
            // cos(π/2) ≈ 6e-17, stored as 0, so the result is (0,0,1).
            offset_xyz[0] = Math.Round(new_x2, 2);
            offset_xyz[1] = Math.Round(new_y2, 2);
            offset_xyz[2] = Math.Round(new_z2, 2);

            return offset_xyz;
        }

        /// <summary>
        /// 依據順序【Z → Y → X】傾斜，座標對應表
        /// 請先轉換角度至弧度再計算
        /// </summary>
        public static double[] OffectCompensateRotationZYX(double old_x, double old_y, double old_z, double radiansX, double radiansY, double radiansZ)
        {
            double[] offset_xyz = new double[3];

            // Z is applied first here, unlike the X-first method above.
            var new_x = Math.Cos(radiansZ) * old_x - Math.Sin(radiansZ) * old_y;
            var new_y = Math.Sin(radiansZ) * old_x + Math.Cos(radiansZ) * old_y;
            var new_z = old_z;

            var new_x1 = Math.Cos(radiansY) * new_x + Math.Sin(radiansY) * new_z;
            var new_y1 = new_y;
            var new_z1 = Math.Cos(radiansY) * new_z - Math.Sin(radiansY) * new_x;

            var new_x2 = new_x1;
            var new_y2 = (Math.Cos(radiansX) * new_y1 - Math.Sin(radiansX) * new_z1);
            var new_z2 = (Math.Sin(radiansX) * new_y1 + Math.Cos(radiansX) * new_z1);

            offset_xyz[0] = Math.Round(new_x2, 2);
            offset_xyz[1] = Math.Round(new_y2, 2);
            offset_xyz[2] = Math.Round(new_z2, 2);

            return offset_xyz;
        }

        /// <summary>
        /// 依據順序【Z → X → Y】傾斜，座標對應表
        /// 請先轉換角度至弧度再計算
        /// </summary>
        public static double[] OffectCompensateRotationZXY(double old_x, double old_y, double old_z, double radiansX, double radiansY, double radiansZ)
        {
            // Same formulas as above in Z, X, Y order; with 90° about both X and Z, (0,1,0)
            // becomes (0,0,1) when X goes first but (−1,0,0) here.
            double[] offset_xyz = new double[3];

            var new_x = Math.Cos(radiansZ) * old_x - Math.Sin(radiansZ) * old_y;
            var new_y = Math.Sin(radiansZ) * old_x + Math.Cos(radiansZ) * old_y;
            var new_z = old_z;


            var new_x1 = new_x;
            var new_y1 = (Math.Cos(radiansX) * new_y - Math.Sin(radiansX) * new_z);
            var new_z1 = (Math.Sin(radiansX) * new_y + Math.Cos(radiansX) * new_z);


            var new_x2 = Math.Cos(radiansY) * new_x1 + Math.Sin(radiansY) * new_z1;
            var new_y2 = new_y1;
            var new_z2 = Math.Cos(radiansY) * new_z1 - Math.Sin(radiansY) * new_x1;


            // Output rounds to two decimals the same way as the other two methods.
            offset_xyz[0] = Math.Round(new_x2, 2);
            offset_xyz[1] = Math.Round(new_y2, 2);
            offset_xyz[2] = Math.Round(new_z2, 2);

            return offset_xyz;
        }
    }
}
