// Stand-in for the outside sign-in service's password recovery address, which cannot be had here.
// It takes the post the sign-in page's "reset password" sends and answers success when a user name
// and an e-mail are given, an error otherwise. Run it on loopback, e.g. --urls http://127.0.0.1:5090
var app = WebApplication.CreateBuilder(args).Build();

app.MapPost("/userMgmt/passwordRecovery", (RecoveryRequest request) =>
    string.IsNullOrWhiteSpace(request.UserName) || string.IsNullOrWhiteSpace(request.EmailID)
        ? Results.BadRequest(new { success = false, message = "User name and e-mail are required." })
        : Results.Ok(new { success = true, message = "A password recovery link has been sent to " + request.EmailID + "." }));

app.Run();

record RecoveryRequest(string UserName, string EmailID, string RedirectURL);
