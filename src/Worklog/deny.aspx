<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>拒绝访问</title></head>
<body><p>拒绝访问：您没有权限查看该页面。</p></body>
</html>
