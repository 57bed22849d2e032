// Stand-in for Admin.NET.Core: the namespaces its own files use.
global using System.ComponentModel;
global using System.ComponentModel.DataAnnotations;
global using System.Reflection;
global using System.Security.Claims;
global using Furion;
global using Furion.DependencyInjection;
global using Furion.FriendlyException;
global using Microsoft.AspNetCore.Http;
global using Microsoft.AspNetCore.Mvc;
global using Microsoft.Extensions.Caching.Memory;
global using Microsoft.Extensions.DependencyInjection;
global using SqlSugar;
global using Yitter.IdGenerator;
