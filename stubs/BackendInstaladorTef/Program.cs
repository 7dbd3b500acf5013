// Stand-in for the installer backend (UrlBackendInstaladorTef), a server that can't be had here:
// the routes that ClientInstalacao's ApiClient calls, answered from the files under dados/.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var dirDados = Path.Combine(AppContext.BaseDirectory, "dados");
var empresas = JsonSerializer.Deserialize<Empresa[]>(File.ReadAllText(Path.Combine(dirDados, "empresas.json")));
var sessoes = new ConcurrentDictionary<string, Empresa>();

Empresa EmpresaDaSessao(HttpRequest request) =>
    request.Cookies.TryGetValue("sessao", out var sessao) && sessoes.TryGetValue(sessao, out var empresa) ? empresa : null;

var app = WebApplication.Create(args);

app.MapPost("/Login", (PedidoLogin pedido, HttpResponse response) =>
{
    var empresa = empresas.FirstOrDefault(x => x.cnpj == pedido.cnpj && x.senha == pedido.senha);
    if (empresa == null)
    {
        return Results.Json("CNPJ ou senha incorretos", statusCode: StatusCodes.Status401Unauthorized);
    }
    var sessao = Guid.NewGuid().ToString("N");
    sessoes[sessao] = empresa;
    response.Cookies.Append("sessao", sessao, new CookieOptions { Path = "/" });
    return Results.Ok();
});

app.MapGet("/Config", (HttpRequest request) =>
{
    var empresa = EmpresaDaSessao(request);
    return empresa == null ? Results.Unauthorized() : Results.Json(empresa.configuracao);
});

app.MapGet("/Download/{arquivo}", (string arquivo, HttpRequest request) =>
{
    if (EmpresaDaSessao(request) == null)
    {
        return Results.Unauthorized();
    }
    var caminho = Path.Combine(dirDados, "arquivos", Path.GetFileName(arquivo));
    return File.Exists(caminho) ? Results.File(File.ReadAllBytes(caminho), "application/octet-stream") : Results.NotFound();
});

app.MapGet("/certificado.zip", (HttpRequest request) =>
{
    var empresa = EmpresaDaSessao(request);
    if (empresa == null)
    {
        return Results.Unauthorized();
    }
    using var zip = new MemoryStream();
    ZipFile.CreateFromDirectory(Path.Combine(dirDados, "certificados", empresa.cnpj), zip);
    return Results.File(zip.ToArray(), "application/zip");
});

app.Run();

record Empresa(string cnpj, string senha, JsonElement configuracao);

record PedidoLogin(string cnpj, string senha, int pdv, string ip, string mac, string hostName, string osDescription);
