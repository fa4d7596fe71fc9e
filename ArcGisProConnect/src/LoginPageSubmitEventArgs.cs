/*
 * Event data carrying the login form's entries; remember-me is kept as a string.
 */
using System;

namespace ArcGis_Pro_Connect
{
  public class LoginPageSubmitEventArgs : EventArgs
  {
    public string RememberMe { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }
  }
}
