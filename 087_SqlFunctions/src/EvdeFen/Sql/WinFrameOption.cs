namespace EvdeFen.Sql {
					/// <summary>
					/// clause of the definition of window frame
					/// </summary>
					public sealed class WinFrameOption {
									/// <summary>
									/// frame option type
									/// </summary>
									private readonly WinFrameOptionType _type;
									/// <summary>
									/// scaler expression
									/// </summary>
									private readonly SqlExpression _expr;

									/// <summary>
									/// constructor
									/// </summary>
									/// <param name="type"> option type in WinFrameOptionType</param>
									/// <param name="expr"> scaler expression for some types</param>
									public WinFrameOption(WinFrameOptionType type, SqlExpression expr) {
													_type = type;
													// Nothing ties expr to the option type. GetExpr
													// returns whatever was passed, including null.
													_expr = expr;
									}

									/// <returns> the option type
									/// @see WinFrameOptionType</returns>
									public WinFrameOptionType GetType() {
													// This hides object.GetType(): on a WinFrameOption
													// variable it returns the frame option type, not the
													// runtime Type.
													return _type;
									}

									/// <returns> scaler expression</returns>
									public SqlExpression GetExpr() {
													return _expr;
									}
					}
}
