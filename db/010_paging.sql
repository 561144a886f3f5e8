-- 分页存储过程 up_zbh_DivPageBySql（SqlDbOperator / OleDbOperator.GetPagingDataTable 调用）
-- @strSql: select <字段> from <表|(子查询)> TBN [WHERE ...] [ORDER BY ...]
-- @nPageSize: 每页行数；@nPageCount: 要取的页（从 1 起，名字沿用调用方）
-- 返回三个结果集：[0] 空集（调用方不读），[1] nRecordCount = 总行数，[2] 该页的行
IF OBJECT_ID(N'up_zbh_DivPageBySql') IS NOT NULL DROP PROCEDURE up_zbh_DivPageBySql
GO
CREATE PROCEDURE up_zbh_DivPageBySql
    @strSql varchar(5000),
    @nPageSize int,
    @nPageCount int
AS
SET NOCOUNT ON
DECLARE @sql nvarchar(max), @tail varchar(5000), @pos int, @skip int

IF @nPageSize IS NULL OR @nPageSize < 1 SET @nPageSize = 10
IF @nPageCount IS NULL OR @nPageCount < 1 SET @nPageCount = 1
SET @skip = (@nPageCount - 1) * @nPageSize

-- 外层查询的 ORDER BY：最后一个 "order by"，其后的右括号不多于左括号（否则它属于子查询）；没有就按原顺序
SET @pos = CHARINDEX(REVERSE('order by'), REVERSE(@strSql))
IF @pos > 0 SET @tail = RIGHT(@strSql, @pos - 1)
IF @pos = 0 OR DATALENGTH(@tail) - DATALENGTH(REPLACE(@tail, ')', '')) > DATALENGTH(@tail) - DATALENGTH(REPLACE(@tail, '(', ''))
    SET @strSql = @strSql + ' order by 1'

-- [0] 空集
SELECT 0 AS nCursor WHERE 1 = 0

-- [1] 总行数（带 OFFSET 的查询才可作派生表）
SET @sql = N'select count(*) as nRecordCount from (' + @strSql + N' offset 0 rows) as DivPageCount'
EXEC (@sql)

-- [2] 该页的行
SET @sql = @strSql + N' offset ' + CAST(@skip AS nvarchar(12)) + N' rows fetch next ' + CAST(@nPageSize AS nvarchar(12)) + N' rows only'
EXEC (@sql)
RETURN 0
GO
