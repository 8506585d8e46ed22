<%@ Application Language="C#" Inherits="Valnonex.AzureAssetsDataProvider.Services.WebApiApplication" %>
