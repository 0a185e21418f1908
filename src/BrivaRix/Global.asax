<%@ Application Inherits="BrivaRix.Global" %>
