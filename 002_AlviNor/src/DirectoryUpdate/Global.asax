<%@ Application Inherits="DirectoryUpdate.Global" Language="C#" %>
