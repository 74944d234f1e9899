/// <summary>
/// Result of a WebRequest: one constructor fills content and message for success, the other error
/// and error_desc for failure; Error returns error, else error_desc, so it is null when neither is
/// set.
/// </summary>
public class WebResponse<T>
{
   public long responseCode;
   public string error;
   public string message;
   public string error_desc;
   public T content;

   public WebResponse(long responseCode, T content, string message)
   {
      this.responseCode = responseCode;
      this.content = content;
      this.message = message;
   }

   public WebResponse(long responseCode, string error, string error_desc = null)
   {
      this.responseCode = responseCode;
      this.error = error;
      this.error_desc = error_desc;
   }

   public string Error
   {
      get
      {
         return !string.IsNullOrEmpty (this.error) ? this.error : this.error_desc;
      }
   }
}
