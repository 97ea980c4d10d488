// Stand-in for Facebook's Graph API on 127.0.0.1: oauth/authorize signs anybody in, and me/photos
// keeps each photo and its message in a folder for the token it was posted with.
using System;
using System.Collections.Concurrent;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using PhoneHost;

namespace Facebook
{
    public static class Server
    {
        public static string Photos = Path.Combine(Path.GetTempPath(), "Facebook");

        public static WebApplication Start()
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            var app = builder.Build();
            var tokens = new ConcurrentDictionary<string, bool>();

            app.MapGet("/oauth/authorize", (string redirect_uri) =>
            {
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = true;
                // Redirects at once with a fresh token and ignores client_id, whereas Facebook
                // first shows its sign-in dialog.
                return Results.Redirect($"{redirect_uri}#access_token={token}&expires_in=3600");
            });
            app.MapPost("/me/photos", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                string token = request.Query["access_token"];
                if (token == null || !tokens.ContainsKey(token))
                    return Results.Json(new { error = new { message = "Invalid OAuth access token.", type = "OAuthException", code = 190 } }, statusCode: 400);
                var id = DateTime.UtcNow.Ticks.ToString();
                var folder = Directory.CreateDirectory(Path.Combine(Photos, token)).FullName;
                var path = Path.Combine(folder, id + ".jpg");
                using (var file = File.Create(path))
                    await form.Files["source"].CopyToAsync(file);
                // The photo and message are only saved under Photos and reported on the screen;
                // nothing is published.
                File.WriteAllText(Path.Combine(folder, id + ".txt"), form["message"]);
                Screen.Say($"facebook: photo {id} posted with \"{form["message"]}\": {path}");
                return Results.Json(new { id });
            });

            app.Urls.Add("http://127.0.0.1:0");
            app.Start();
            return app;
        }
    }
}
