-- tab_hastax of the tax system's database, for the SQLite stand-in of XFrame.DB.DBHelper,
-- with sample rows: 26 to sync, then 4 that the sync skips.
create table tab_hastax (
    xtlsh varchar(50) primary key, -- 流水号
    xsdh varchar(50),              -- 销售单号
    khdm varchar(50),              -- 客户代码
    tax_number varchar(50),        -- 发票号
    syncState int not null default 0,
    invoiceamt decimal(18, 2),
    billdate datetime
);
with recursive n(i) as (select 1 union all select i + 1 from n where i < 25)
insert into tab_hastax (xtlsh, xsdh, khdm, tax_number, invoiceamt, billdate)
select 'L' || i, 'SO' || i, 'K' || i, 'FP' || i, i * 10.5, datetime('2026-12-01', '+' || i || ' hours') from n;
insert into tab_hastax (xtlsh, xsdh, khdm, tax_number, syncState, invoiceamt, billdate) values
    ('L''26', 'SO26', 'K26', 'FP26', 0, 26, '2026-12-02 10:00:00'),
    ('R1', 'RS1', 'K1', 'FP90', 0, 1, null),
    ('S1', 'SE1', 'K1', 'FP91', 0, 1, null),
    ('E1', 'SO92', 'K1', '', 0, 1, null),
    ('D1', 'SO93', 'K1', 'FP93', 1, 1, null);
