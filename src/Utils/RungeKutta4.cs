/*
 * Advances a one-dimensional position and velocity by dt with fourth-order Runge–Kutta, taking
 * acceleration from a callback of position and velocity.
 */
namespace Trigger.Utils
{
	static class RungeKutta4
	{
		public delegate float AccelerationHandler(float x, float v);

		const float MaxStep = 0.01f;

		/// <summary>
		/// 数値積分。
		/// </summary>
		/// <param name="x">位置</param>
		/// <param name="v">速度</param>
		/// <param name="dt">ステップ時間</param>
		public static void Integrate(ref float x, ref float v, float dt,
			AccelerationHandler acceleration)
		{
			// 0.01sずつ刻んで計算する。0.01sで十分に高精度になる。
			for (; dt > MaxStep; dt -= MaxStep) {
				// Each full 0.01 s sub-step recurses, then the remainder runs below; dt = 0.025
				// gives two 0.01 steps and one 0.005 step.
				Integrate(ref x, ref v, MaxStep, acceleration);
			}
			float dx0, dv0, dx1, dv1, dx2, dv2, dx3, dv3;
			Evaluate(x, v, 0, 0, out dx0, out dv0, 0, acceleration);
			Evaluate(x, v, dx0, dv0, out dx1, out dv1, dt / 2, acceleration);
			Evaluate(x, v, dx1, dv1, out dx2, out dv2, dt / 2, acceleration);
			Evaluate(x, v, dx2, dv2, out dx3, out dv3, dt, acceleration);
			// Weights the four stage slopes 1, 2, 2, 1 over 6.
			float dxdt = (dx0 + 2 * dx1 + 2 * dx2 + dx3) / 6; // 速度
			float dvdt = (dv0 + 2 * dv1 + 2 * dv2 + dv3) / 6; // 加速度
			x = x + dxdt * dt;
			v = v + dvdt * dt;
		}

		static void Evaluate(float x0, float v0, float dx0, float dv0,
			out float dx1, out float dv1, float dt, AccelerationHandler acceleration)
		{
			// Projects the start state along the previous stage's slope, then returns that point's
			// derivative.
			float xt = x0 + dx0 * dt;
			float vt = v0 + dv0 * dt;
			dx1 = vt;
			dv1 = acceleration(xt, vt);
		}
	}
}
