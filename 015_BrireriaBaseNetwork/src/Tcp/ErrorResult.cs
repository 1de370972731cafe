namespace Brireria.Base.Network.Tcp
{
    /// <summary>
    /// 错误回复
    /// </summary>
    public class ErrorResult 
	{
		/// <summary>
		/// Gets or sets the error code.
		/// </summary>
		public int errorCode { get; set; }
		/// <summary>
		/// Gets or sets the remaining time.
		/// </summary>
		public int mRemainTime { get; set; }
		/// <summary>
		/// Gets or sets the error description string.
		/// </summary>
		/// <value>A string containing the error description details.</value>
		public string errorDiscription;
	}
}
