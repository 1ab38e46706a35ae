/*
 * Pairs an integer response code with a message; a result counts as success only when the code is
 * zero.
 */
namespace system.install.ui
{
	public class IbResult
	{
		public IbResult(int response, string message)
		{
			response_ = response;
			message_ = message;
		}
		
		public int GetResponse()
		{
			return response_;
		}
		
		public string GetMessage()
		{
			return message_;
		}
		
		public bool IsSuccess()
		{
			return response_ == 0;
		}
		
		private int response_;
		private string message_;
	}
}
