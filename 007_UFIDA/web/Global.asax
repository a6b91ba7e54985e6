<%@ Application Inherits="SpusInfoCenter.Global" %>
